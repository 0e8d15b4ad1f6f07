// Stand-in for Unity's scene and prefab deserialization (Unity engine is not here): builds a small JSON view by reflection.
// A view object: {"name", "active", "tag", "layer", "components": [{"type": "Text", "<field>": value, ...}], "children": [...]}.
// Values: JSON literals, arrays for vectors/colors/lists, {"ref": "path/in/view"} for an object or component, {"asset": "Name"} for a resource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly string[][] s_Components = { new[] { "x", "y", "z", "w" }, new[] { "r", "g", "b", "a" }, new[] { "x", "y", "width", "height" } };

        class Build
        {
            public readonly List<GameObject> roots = new List<GameObject>();
            public readonly List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
        }

        internal static bool IsView(string json)
        {
            using var doc = JsonDocument.Parse(json);
            return doc.RootElement.ValueKind == JsonValueKind.Object && (doc.RootElement.TryGetProperty("components", out _) || doc.RootElement.TryGetProperty("children", out _) || doc.RootElement.TryGetProperty("roots", out _));
        }

        internal static GameObject LoadPrefab(string json, string name)
        {
            var build = new Build();
            using var doc = JsonDocument.Parse(json);
            GameObject root = CreateObject(doc.RootElement, build, true);
            if (!doc.RootElement.TryGetProperty("name", out _))
                root.name = name;
            build.roots.Add(root);
            SetPending(build, true);
            return root;
        }

        internal static List<GameObject> LoadScene(string json)
        {
            var build = new Build();
            using var doc = JsonDocument.Parse(json);
            foreach (JsonElement e in doc.RootElement.GetProperty("roots").EnumerateArray())
                build.roots.Add(CreateObject(e, build, false));
            SetPending(build, false);
            return build.roots;
        }

        internal static Object LoadAsset(string json, Type type, string name)
        {
            using var doc = JsonDocument.Parse(json);
            JsonElement root = doc.RootElement;
            if (root.TryGetProperty("type", out JsonElement t))
                type = FindType(t.GetString()) ?? type;
            var asset = (Object)Cloner.New(type);
            asset.name = name;
            SetFields(asset, root, null);
            if (asset is ScriptableObject)
            {
                EngineLoop.Call(asset, "Awake", null, out _);
                EngineLoop.Call(asset, "OnEnable", null, out _);
            }
            return asset;
        }

        static void SetPending(Build build, bool prefab)
        {
            foreach (var (component, element) in build.pending)
                SetFields(component, element, build);
        }

        static GameObject CreateObject(JsonElement e, Build build, bool asset)
        {
            bool rect = e.TryGetProperty("components", out JsonElement comps) && comps.EnumerateArray().Any(c => c.GetProperty("type").GetString() == "RectTransform");
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject", asset, rect);
            if (e.TryGetProperty("active", out JsonElement a))
                go.SetActiveSelf(a.GetBoolean());
            if (e.TryGetProperty("tag", out JsonElement tag))
                go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out JsonElement layer))
                go.layer = layer.GetInt32();
            if (comps.ValueKind == JsonValueKind.Array)
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Component component;
                    if (typeName == "Transform" || typeName == "RectTransform")
                        component = go.transform;
                    else
                    {
                        Type type = FindType(typeName) ?? throw new InvalidOperationException("View component type not found: " + typeName);
                        component = (Component)Cloner.New(type);
                        go.AttachComponent(component);
                    }
                    build.pending.Add((component, c.Clone()));
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray())
                    go.transform.AttachChild(CreateObject(child, build, asset).transform);
            return go;
        }

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type cached))
                return cached;
            Type found = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == typeof(Object).Assembly || a.GetName().Name == "Assembly-CSharp")
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null); } })
                .Where(t => t.FullName == name || t.Name == name)
                .OrderBy(t => t.FullName == name ? 0 : t.Assembly == typeof(Object).Assembly ? 2 : 1)
                .FirstOrDefault();
            s_Types[name] = found;
            return found;
        }

        static void SetFields(object target, JsonElement e, Build build)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "type")
                    continue;
                MemberInfo member = FindMember(target.GetType(), p.Name);
                if (member == null)
                    throw new InvalidOperationException("View field not found: " + target.GetType().Name + "." + p.Name);
                Type type = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                object value = Convert(p.Value, type, build);
                if (member is FieldInfo fi)
                    fi.SetValue(target, value);
                else
                    ((PropertyInfo)member).SetValue(target, value);
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
                if (f != null)
                    return f;
                PropertyInfo p = t.GetProperty(name, Flags | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                    return p;
            }
            return null;
        }

        static object Convert(JsonElement v, Type type, Build build)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return v.GetBoolean();
                case JsonValueKind.String:
                    if (type.IsEnum)
                        return Enum.Parse(type, v.GetString());
                    if (typeof(Object).IsAssignableFrom(type))
                        return Resources.Load(v.GetString(), type);
                    return v.GetString();
                case JsonValueKind.Number:
                    if (type.IsEnum)
                        return Enum.ToObject(type, v.GetInt32());
                    return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
                case JsonValueKind.Array:
                    return ConvertArray(v, type, build);
                default:
                    if (v.TryGetProperty("ref", out JsonElement r))
                        return Resolve(r.GetString(), type, build);
                    if (v.TryGetProperty("asset", out JsonElement asset))
                        return Resources.Load(asset.GetString(), type);
                    object obj = Cloner.New(type);
                    SetFields(obj, v, build);
                    return obj;
            }
        }

        static object ConvertArray(JsonElement v, Type type, Build build)
        {
            JsonElement[] items = v.EnumerateArray().ToArray();
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Convert(items[i], type.GetElementType(), build), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in items)
                    list.Add(Convert(item, type.GetGenericArguments()[0], build));
                return list;
            }
            object value = Activator.CreateInstance(type);
            string[] names = s_Components.First(set => set.Take(items.Length).All(n => FindMember(type, n) != null));
            for (int i = 0; i < items.Length; i++)
            {
                MemberInfo m = FindMember(type, names[i]);
                if (m is FieldInfo f)
                    f.SetValue(value, System.Convert.ToSingle(items[i].GetDouble()));
                else
                    ((PropertyInfo)m).SetValue(value, System.Convert.ToSingle(items[i].GetDouble()));
            }
            return value;
        }

        static object Resolve(string path, Type type, Build build)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject go = null;
            if (build.roots.Count == 1 && build.roots[0].m_IsAsset)
                go = path == "" || path == "." ? build.roots[0] : build.roots[0].transform.Find(path)?.gameObject;
            else
                foreach (GameObject root in build.roots)
                    if (root.name == parts[0])
                    {
                        go = parts.Length == 1 ? root : root.transform.Find(parts[1])?.gameObject;
                        if (go != null)
                            break;
                    }
            if (go == null)
                throw new InvalidOperationException("View reference not found: " + path);
            if (type.IsAssignableFrom(typeof(GameObject)))
                return go;
            return go.GetComponent(type) ?? throw new InvalidOperationException("View reference " + path + " has no " + type.Name);
        }
    }
}
