// Stand-in for UnityEngine.Resources (Unity engine is not here): loads src/Resources by name (views, ScriptableObject assets, text assets); art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml" };

        /// The folder that holds Resources/ and Scenes/: GAME_DATA_PATH, else beside the program.
        internal static string DataRoot
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                return string.IsNullOrEmpty(path) ? AppContext.BaseDirectory : path;
            }
        }

        internal static void ClearCache() { s_Cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (s_Cache.TryGetValue((path, type), out Object cached) && cached != null)
                return cached;
            Object loaded = LoadUncached(path, type);
            if (loaded != null)
                s_Cache[(path, type)] = loaded;
            return loaded;
        }

        static Object LoadUncached(string path, Type type)
        {
            string basePath = Path.Combine(DataRoot, "Resources", path);
            string file = s_TextExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || (file != null && !file.EndsWith(".json") && type == typeof(Object)))
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type) || (type == typeof(Object) && file != null && ViewLoader.IsView(File.ReadAllText(file))))
            {
                if (file == null)
                    return null;
                GameObject prefab = ViewLoader.LoadPrefab(File.ReadAllText(file), name);
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : (Object)prefab.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || (type == typeof(Object) && file != null))
                return file == null ? null : ViewLoader.LoadAsset(File.ReadAllText(file), type, name);
            if (type.IsAbstract || type == typeof(Object))
                return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }
    }
}
