// Replacement for Behavior Designer's task model (Behavior Designer is not here): Task, Action, Conditional, TaskStatus, the task attributes,
// and the Sequence and Selector composites. A task starts (OnStart), is updated each tick while Running, and ends (OnEnd) when it completes or is aborted.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public abstract class Task
    {
        bool m_Running;

        public BehaviorTree Owner { get; internal set; }
        public GameObject gameObject { get { return Owner.gameObject; } }
        public Transform transform { get { return Owner.transform; } }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        public T GetComponent<T>()
        {
            return Owner.GetComponent<T>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }

        internal TaskStatus Tick()
        {
            if (!m_Running)
            {
                m_Running = true;
                OnStart();
            }
            TaskStatus status = OnUpdate();
            if (status != TaskStatus.Running)
            {
                m_Running = false;
                OnEnd();
            }
            return status;
        }

        internal virtual void Abort()
        {
            if (!m_Running)
                return;
            m_Running = false;
            OnEnd();
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    // A composite runs its children in order within one tick until one is Running or gives the status that stops it.
    public abstract class ParentTask : Task
    {
        internal readonly List<Task> m_Children = new List<Task>();
        int m_Current;

        internal abstract TaskStatus StopsOn { get; }

        public override void OnStart()
        {
            m_Current = 0;
        }

        public override TaskStatus OnUpdate()
        {
            for (; m_Current < m_Children.Count; m_Current++)
            {
                TaskStatus status = m_Children[m_Current].Tick();
                if (status == TaskStatus.Running || status == StopsOn)
                    return status;
            }
            return StopsOn == TaskStatus.Failure ? TaskStatus.Success : TaskStatus.Failure;
        }

        internal override void Abort()
        {
            foreach (Task child in m_Children)
                child.Abort();
            base.Abort();
        }
    }

    public class Sequence : ParentTask
    {
        internal override TaskStatus StopsOn { get { return TaskStatus.Failure; } }
    }

    public class Selector : ParentTask
    {
        internal override TaskStatus StopsOn { get { return TaskStatus.Success; } }
    }
}
