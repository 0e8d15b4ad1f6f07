// Stand-in for the Unity player loop (Unity engine is not here): script messages in Unity's order, fixed steps, coroutines, Invoke, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<(float time, Action action)> s_Delayed = new List<(float, Action)>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static float s_FixedAccumulator;

        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        /// Runs one frame of dt unscaled seconds.
        public static void Frame(float dt = 1f / 60f)
        {
            SceneManagement.SceneManager.CompletePendingLoads();
            Time.Advance(dt);
            CallStarts();
            s_FixedAccumulator += Time.deltaTime;
            while (Time.timeScale > 0f && s_FixedAccumulator >= Time.fixedDeltaTime)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                foreach (MonoBehaviour b in Behaviours())
                    if (b.isActiveAndEnabled)
                        Message(b, "FixedUpdate");
                foreach (Component c in Components())
                    if (c.gameObject.activeInHierarchy && (!(c is Behaviour be) || be.enabled))
                        c.EngineFixedUpdate();
                ResumeCoroutines(Coroutine.Phase.FixedUpdate);
                Time.EndFixedStep();
            }
            Input.BeginFrame();
            CallStarts();
            foreach (MonoBehaviour b in Behaviours())
                if (b.isActiveAndEnabled)
                    Message(b, "Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.Phase.Update);
            foreach (Component c in Components())
                if (c.gameObject.activeInHierarchy && (!(c is Behaviour be) || be.enabled))
                    c.EngineUpdate();
            foreach (MonoBehaviour b in Behaviours())
                if (b.isActiveAndEnabled)
                    Message(b, "LateUpdate");
            ResumeCoroutines(Coroutine.Phase.EndOfFrame);
            foreach (var d in s_Delayed.ToArray())
                if (Time.time >= d.time)
                {
                    s_Delayed.Remove(d);
                    d.action();
                }
            foreach (Object o in s_ToDestroy.ToArray())
                DestroyNow(o);
            s_ToDestroy.Clear();
        }

        /// Runs frames of dt seconds until the given unscaled time has passed.
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += dt)
                Frame(dt);
        }

        /// Runs frames until the condition holds or maxSeconds of unscaled time have passed; returns the condition.
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < maxSeconds && !condition(); t += dt)
                Frame(dt);
            return condition();
        }

        /// Ends the run as the player does on quit: OnApplicationQuit, then PlayerPrefs saved.
        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours())
                Message(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// Forgets every scene, object, coroutine and timer, and puts every static field of the game and the stand-ins back
        /// to its first value, as a fresh start of the player process would.
        public static void Reset()
        {
            foreach (GameObject go in SceneManagement.SceneManager.AllGameObjects())
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                    c.m_Destroyed = true;
            }
            SceneManagement.SceneManager.ResetAll();
            if (s_Statics == null)
                s_Statics = SnapshotStatics();
            else
                RestoreStatics();
            s_ToDestroy.Clear();
            s_Delayed.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_FixedAccumulator = 0f;
            Time.ResetClock();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        static List<(FieldInfo field, object value, object[] items)> s_Statics;

        static List<(FieldInfo, object, object[])> SnapshotStatics()
        {
            var list = new List<(FieldInfo, object, object[])>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == typeof(Object).Assembly || a.GetName().Name == "Assembly-CSharp"))
                foreach (Type t in a.GetTypes().Where(t => !t.ContainsGenericParameters))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral || f.Name == nameof(s_Statics) || f.FieldType.IsPointer || t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)))
                            continue;
                        object value = f.GetValue(null);
                        object[] items = value is IDictionary d ? Entries(d) : value is IList l ? l.Cast<object>().ToArray() : null;
                        if (!f.IsInitOnly || items != null)
                            list.Add((f, value, items));
                    }
            return list;
        }

        static object[] Entries(IDictionary d)
        {
            var entries = new List<object>();
            foreach (DictionaryEntry e in d)
                entries.Add(e);
            return entries.ToArray();
        }

        static void RestoreStatics()
        {
            foreach (var (field, value, items) in s_Statics)
            {
                if (!field.IsInitOnly)
                    field.SetValue(null, value);
                if (value is IDictionary d && !d.IsReadOnly)
                {
                    d.Clear();
                    foreach (DictionaryEntry e in items)
                        d[e.Key] = e.Value;
                }
                else if (value is IList l && !l.IsReadOnly && !l.IsFixedSize)
                {
                    l.Clear();
                    foreach (object item in items)
                        l.Add(item);
                }
            }
        }

        internal static IEnumerable<Component> Components()
        {
            return SceneManagement.SceneManager.AllGameObjects().SelectMany(g => g.m_Components).Where(c => c.m_Awoken).ToList();
        }

        internal static IEnumerable<MonoBehaviour> Behaviours() { return Components().OfType<MonoBehaviour>().ToList(); }

        static void CallStarts()
        {
            foreach (MonoBehaviour b in Behaviours())
                if (!b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    object r = Call(b, "Start", null, out _);
                    if (r is IEnumerator e)
                        b.StartCoroutine(e);
                }
        }

        static void ResumeCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && c.Ready(phase))
                    c.Step();
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m))
                return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                if (m != null)
                    break;
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        /// Calls a script method by name (with one argument where it takes one), as Unity's messages do; exceptions are logged.
        internal static object Call(Object c, string name, object arg, out bool found)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            found = m != null;
            if (m == null || c.m_Destroyed)
                return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        internal static void Message(Component c, string name)
        {
            object r = Call(c, name, null, out _);
            if (r is IEnumerator e && c is MonoBehaviour mb && name != "Update")
                mb.StartCoroutine(e);
        }

        internal static void AwakeComponent(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed)
                return;
            c.m_Awoken = true;
            c.EngineAwake();
            if (c is MonoBehaviour)
                Message(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy)
                Message(c, "OnEnable");
        }

        /// A hierarchy became active: Awake (once) and OnEnable for its components, parents first.
        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in go.Hierarchy(false).ToList())
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!g.activeInHierarchy)
                        break;
                    if (!c.m_Awoken)
                        AwakeComponent(c);
                    else if (c is Behaviour b && b.enabled)
                        Message(c, "OnEnable");
                }
        }

        /// A hierarchy became inactive: OnDisable, and its coroutines end.
        internal static void Deactivate(GameObject go, bool destroying)
        {
            foreach (GameObject g in go.Hierarchy(false).ToList())
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is Behaviour b && b.enabled && c.m_Awoken)
                        Message(c, "OnDisable");
                    if (c is MonoBehaviour mb)
                        mb.StopAllCoroutines();
                }
        }

        internal static void DestroyAtEndOfFrame(Object o)
        {
            if (!s_ToDestroy.Contains(o))
                s_ToDestroy.Add(o);
        }

        internal static void Delay(float t, Action action) { s_Delayed.Add((Time.time + t, action)); }

        internal static void DestroyNow(Object o)
        {
            if (o == null)
                return;
            if (o is Component c)
            {
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                if (c.gameObject.activeInHierarchy && c is Behaviour b && b.enabled && c.m_Awoken)
                    Message(c, "OnDisable");
                if (c is MonoBehaviour mb)
                    mb.StopAllCoroutines();
                if (c.m_Awoken)
                    Message(c, "OnDestroy");
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                return;
            }
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go, true);
                foreach (GameObject g in go.Hierarchy(true).ToList())
                    foreach (Component comp in g.m_Components.ToArray())
                    {
                        if (comp.m_Awoken && comp is MonoBehaviour)
                            Message(comp, "OnDestroy");
                        if (comp is MonoBehaviour mb)
                            mb.StopAllCoroutines();
                        comp.m_Destroyed = true;
                    }
                if (go.transform.parent != null)
                    go.transform.parent.m_Children.Remove(go.transform);
                else
                    go.m_Scene?.roots.Remove(go);
                foreach (GameObject g in go.Hierarchy(true).ToList())
                    g.m_Destroyed = true;
                return;
            }
            o.m_Destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            s_Invokes.Add(new Invocation { target = target, method = method, time = Time.time + time });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (i.target == null)
                {
                    s_Invokes.Remove(i);
                    continue;
                }
                if (Time.time < i.time || !i.target.gameObject.activeInHierarchy)
                    continue;
                s_Invokes.Remove(i);
                Call(i.target, i.method, null, out _);
            }
        }
    }
}
