// Stand-in for UnityEngine.Events (Unity engine is not here): real UnityEvent listeners, persistent calls made by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null || string.IsNullOrEmpty(methodName))
                return;
            object[] args;
            switch (mode)
            {
                case PersistentListenerMode.Void: args = new object[0]; break;
                case PersistentListenerMode.Object: args = new object[] { objectArgument }; break;
                case PersistentListenerMode.Int: args = new object[] { intArgument }; break;
                case PersistentListenerMode.Float: args = new object[] { floatArgument }; break;
                case PersistentListenerMode.String: args = new object[] { stringArgument }; break;
                case PersistentListenerMode.Bool: args = new object[] { boolArgument }; break;
                default: args = eventArgs; break;
            }
            // A view links a call to an object; its method may be on the GameObject or on one of its components.
            var receivers = new List<object> { target };
            if (target is GameObject go)
                receivers.AddRange(go.GetComponents<Component>());
            foreach (object r in receivers)
            {
                MethodInfo[] methods = r.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public);
                MethodInfo m = methods.FirstOrDefault(x => x.Name == methodName && Fits(x.GetParameters(), args))
                    ?? methods.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == 0);
                if (m == null)
                    continue;
                try
                {
                    m.Invoke(r, m.GetParameters().Length == 0 ? null : args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length)
                return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                    return false;
            return true;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners live outside the instance, so Instantiate's field copy never carries them to a clone.
        static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal List<Delegate> Calls { get { return s_Calls.GetOrCreateValue(this); } }

        public void RemoveAllListeners() { Calls.Clear(); }

        internal Delegate[] Prepare(params object[] args)
        {
            Delegate[] calls = Calls.ToArray();
            if (m_PersistentCalls != null)
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                    call.Invoke(args);
            return calls;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Calls.Add(call); }

        public void Invoke()
        {
            foreach (Delegate call in Prepare())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Prepare(arg0))
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
