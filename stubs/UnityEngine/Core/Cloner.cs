// Stand-in for Unity's Instantiate (Unity engine is not here): clones a hierarchy, copies serialized fields and re-points references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        /// A new object as Unity's serializer makes it: serialized strings, lists, arrays and [Serializable] class fields are never null.
        internal static object New(Type type)
        {
            object o = Activator.CreateInstance(type, true);
            FillDefaults(o, 0);
            return o;
        }

        static void FillDefaults(object o, int depth)
        {
            if (depth > 7 || o.GetType().Assembly == s_Engine)
                return;
            for (Type t = o.GetType(); t != null && t.Assembly != s_Engine && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!Serialized(f, false) || f.GetValue(o) != null)
                        continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string))
                        value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                        value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(ft);
                        FillDefaults(value, depth + 1);
                    }
                    if (value != null)
                        f.SetValue(o, value);
                }
        }

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = CloneObject(srcGo, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map, c.GetType().Assembly == s_Engine);
            clone.name = srcGo.name + "(Clone)";
            clone.m_Scene = parent == null ? SceneManagement.SceneManager.AddRoot(clone, null) : null;
            if (parent != null)
                parent.AttachChild(clone.transform);
            if (position.HasValue)
                clone.transform.position = position.Value;
            if (rotation.HasValue)
                clone.transform.rotation = rotation.Value;
            if (parent != null && worldSpace && !position.HasValue)
            {
                clone.transform.position = srcGo.transform.position;
                clone.transform.rotation = srcGo.transform.rotation;
            }
            if (clone.activeInHierarchy)
                EngineLoop.Activate(clone);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false, src.transform is RectTransform);
            go.SetActiveSelf(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            CopyFields(src.transform, go.transform, map, true);
            foreach (Component c in src.m_Components.Skip(1))
            {
                var copy = (Component)New(c.GetType());
                go.AttachComponent(copy);
                if (c is Behaviour b)
                    ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
                go.transform.AttachChild(CloneObject(child.gameObject, map).transform);
            return go;
        }

        static bool Serialized(FieldInfo f, bool all)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0)
                return all && !f.IsStatic && !f.IsLiteral;
            return all || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (Serialized(f, all))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, all));
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool all)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (v.GetType().IsValueType)
                return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map, all), i);
                return copy;
            }
            if (v is IDictionary dict && v.GetType().IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry entry in dict)
                    copy[entry.Key] = CopyValue(entry.Value, map, all);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, all));
                return copy;
            }
            if ((v.GetType().Attributes & TypeAttributes.Serializable) != 0 && v.GetType().GetConstructor(Type.EmptyTypes) != null)
            {
                if (map.TryGetValue(v, out object done))
                    return done;
                object copy = Activator.CreateInstance(v.GetType());
                map[v] = copy;
                CopyFields(v, copy, map, all);
                return copy;
            }
            return v;
        }
    }
}
