// Stand-in for UnityEngine.GameObject (Unity engine is not here): components, activation, tags, layers, messages, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal SceneManagement.SceneData m_Scene;
        internal bool m_IsAsset;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AttachComponent(new Transform());
            m_Scene = SceneManagement.SceneManager.AddRoot(this, null);
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            m_IsAsset = asset;
            AttachComponent(rect ? new RectTransform() : new Transform());
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(transform.root.gameObject.m_Scene); } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset || transform.root.gameObject.m_Scene == null)
                    return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now)
                EngineLoop.Activate(this);
            else if (was && !now)
                EngineLoop.Deactivate(this, false);
        }

        internal void SetActiveSelf(bool value) { m_ActiveSelf = value; }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Cloner.New(type);
            AttachComponent(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null)
                        AddComponent(r);
            if (activeInHierarchy)
                EngineLoop.AwakeComponent(c);
            return c;
        }

        static bool Matches(Component c, Type type) { return c != null && !c.m_Destroyed && type.IsInstanceOfType(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => Matches(c, type)); }

        public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => c.GetType().Name == type); }

        public T[] GetComponents<T>() { return m_Components.Where(c => Matches(c, typeof(T))).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return m_Components.Where(c => Matches(c, type)).ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return Hierarchy(includeInactive).SelectMany(g => g.GetComponents(type)).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Hierarchy(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }

        T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy || m_IsAsset)
                    list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (!includeInactive && !m_ActiveSelf)
                yield break;
            yield return this;
            foreach (Transform child in transform.m_Children.ToArray())
                foreach (GameObject g in child.gameObject.Hierarchy(includeInactive))
                    yield return g;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour)
                {
                    EngineLoop.Call(c, methodName, value, out bool f);
                    found |= f;
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in SceneManagement.SceneManager.RootObjects())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy)
                            return t.gameObject;
                    }
                return null;
            }
            return SceneManagement.SceneManager.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }



        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere)
                go.AddComponent<SphereCollider>();
            else
                go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
