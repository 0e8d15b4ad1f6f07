// Stand-in for UnityEngine.SceneManagement (Unity engine is not here): single and additive loads of the views in src/Scenes, unload, active scene, events.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        static int s_NextHandle = 1;
        public string name;
        public readonly int handle = s_NextHandle++;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name { get { return m_Data?.name; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }
        public int handle { get { return m_Data?.handle ?? 0; } }
        public GameObject[] GetRootGameObjects() { return m_Data?.roots.ToArray() ?? new GameObject[0]; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static SceneData s_Active;
        static SceneData s_DontDestroy;

        public static int sceneCount { get { return s_Scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(s_Scenes[index]); }
        public static Scene GetActiveScene() { return new Scene(s_Active); }
        public static Scene GetSceneByName(string name) { return new Scene(s_Scenes.FirstOrDefault(s => s.name == name)); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            s_Active = scene.m_Data;
            return true;
        }

        static string ScenePath(string name) { return Path.Combine(Resources.DataRoot, "Scenes", name + ".json"); }

        /// Loads at the start of the next frame, as Unity's LoadScene does.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!File.Exists(ScenePath(sceneName)))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not in src/Scenes.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded)
                return null;
            Unload(scene.m_Data);
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void CompletePendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                var (name, mode, op) = s_Pending[0];
                s_Pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                    foreach (SceneData s in s_Scenes.ToArray())
                        Unload(s);
                var data = new SceneData { name = name };
                s_Scenes.Add(data);
                if (mode == LoadSceneMode.Single || s_Active == null)
                    s_Active = data;
                foreach (GameObject root in ViewLoader.LoadScene(File.ReadAllText(ScenePath(name))))
                {
                    root.m_Scene = data;
                    data.roots.Add(root);
                }
                data.loaded = true;
                foreach (GameObject root in data.roots.ToArray())
                    if (root.activeInHierarchy)
                        EngineLoop.Activate(root);
                op.Complete();
            }
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray())
                EngineLoop.DestroyNow(root);
            scene.loaded = false;
            s_Scenes.Remove(scene);
            if (s_Active == scene)
                s_Active = s_Scenes.FirstOrDefault();
        }

        internal static SceneData AddRoot(GameObject go, SceneData scene)
        {
            if (scene == null)
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData { name = "Untitled", loaded = true };
                    s_Scenes.Add(s_Active);
                }
                scene = s_Active;
            }
            scene.roots.Add(go);
            return scene;
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (s_DontDestroy == null)
                s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            if (root.m_Scene == s_DontDestroy)
                return;
            root.m_Scene?.roots.Remove(root);
            root.m_Scene = s_DontDestroy;
            s_DontDestroy.roots.Add(root);
        }

        internal static IEnumerable<GameObject> RootObjects()
        {
            var roots = s_Scenes.SelectMany(s => s.roots).ToList();
            if (s_DontDestroy != null)
                roots.AddRange(s_DontDestroy.roots);
            return roots;
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return RootObjects().SelectMany(r => r.Hierarchy(true)).ToList();
        }

        internal static void ResetAll()
        {
            foreach (SceneData s in s_Scenes)
                s.loaded = false;
            if (s_DontDestroy != null)
                s_DontDestroy.loaded = false;
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_DontDestroy = null;
        }
    }
}
