// Replacement for Behavior Designer's BehaviorTree component and external trees (Behavior Designer is not here).
// The component builds its own task instances from its ExternalBehavior and ticks them once a frame in Update while enabled.
// A tree resource is a ScriptableObject view: {"type": "ExternalBehaviorTree", "Root": {"Task": "Selector", "Children": [{"Task": "IsDefender"}, ...]}},
// each node naming its task type (simple or full name) and optionally "Fields": [{"Name": "field", "Value": "text"}].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class TaskNode
    {
        public string Task;
        public List<TaskNode> Children;
        public List<TaskField> Fields;
    }

    [Serializable]
    public class TaskField
    {
        public string Name;
        public string Value;
    }

    public class ExternalBehavior : ScriptableObject
    {
        static readonly Dictionary<string, Type> s_TaskTypes = new Dictionary<string, Type>();

        public TaskNode Root;

        internal Task Build(BehaviorTree owner)
        {
            return Root == null ? null : Build(Root, owner);
        }

        static Task Build(TaskNode node, BehaviorTree owner)
        {
            Type type = FindTaskType(node.Task) ?? throw new InvalidOperationException("Behavior tree task type not found: " + node.Task);
            var task = (Task)Activator.CreateInstance(type, true);
            task.Owner = owner;
            foreach (TaskField field in node.Fields ?? new List<TaskField>())
            {
                FieldInfo info = FindField(type, field.Name) ?? throw new InvalidOperationException("Behavior tree field not found: " + type.Name + "." + field.Name);
                object value = info.FieldType.IsEnum
                    ? Enum.Parse(info.FieldType, field.Value)
                    : Convert.ChangeType(field.Value, info.FieldType, CultureInfo.InvariantCulture);
                info.SetValue(task, value);
            }
            if (task is ParentTask parent)
                foreach (TaskNode child in node.Children ?? new List<TaskNode>())
                    parent.m_Children.Add(Build(child, owner));
            return task;
        }

        static Type FindTaskType(string name)
        {
            if (!s_TaskTypes.TryGetValue(name, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .Where(t => typeof(Task).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name))
                    .OrderBy(t => t.FullName == name ? 0 : 1)
                    .FirstOrDefault();
                s_TaskTypes[name] = type;
            }
            return type;
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            return null;
        }
    }

    public class ExternalBehaviorTree : ExternalBehavior
    {
    }

    public class BehaviorTree : MonoBehaviour
    {
        ExternalBehavior m_External;
        Task m_Root;

        public bool StartWhenEnabled = true;
        public bool RestartWhenComplete;

        public ExternalBehavior ExternalBehavior
        {
            get { return m_External; }
            set
            {
                DisableBehavior();
                m_External = value;
                m_Root = null;
            }
        }

        public TaskStatus ExecutionStatus { get; private set; } = TaskStatus.Inactive;

        public void EnableBehavior()
        {
            if (ExecutionStatus == TaskStatus.Running)
                return;
            if (m_Root == null && m_External != null)
                m_Root = m_External.Build(this);
            if (m_Root != null)
                ExecutionStatus = TaskStatus.Running;
        }

        public void DisableBehavior()
        {
            if (m_Root != null)
                m_Root.Abort();
            ExecutionStatus = TaskStatus.Inactive;
        }

        void Start()
        {
            if (StartWhenEnabled)
                EnableBehavior();
        }

        // A finished tree either keeps its status or, with RestartWhenComplete, starts again from the root on the next tick.
        void Update()
        {
            if (ExecutionStatus != TaskStatus.Running)
                return;
            TaskStatus status = m_Root.Tick();
            if (status != TaskStatus.Running && !RestartWhenComplete)
                ExecutionStatus = status;
        }
    }
}
