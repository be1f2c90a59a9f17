// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode). Scenes are built by the builders
// that the host registers through EngineLoop.RegisterScene; loads and unloads complete at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal int buildIndex = -1;
        internal string name;
        internal bool isLoaded, building;
        internal readonly List<GameObject> roots = new List<GameObject>();

        internal IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }
    }

    public struct Scene
    {
        internal readonly SceneData m_data;

        internal Scene(SceneData data) { m_data = data; }

        public int buildIndex { get { return m_data != null ? m_data.buildIndex : -1; } }
        public string name { get { return m_data?.name; } }
        public bool isLoaded { get { return m_data != null && m_data.isLoaded; } }

        public GameObject[] GetRootGameObjects() { return m_data != null ? m_data.roots.ToArray() : new GameObject[0]; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, KeyValuePair<string, Action>> s_registered = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly SceneData s_dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        static SceneData s_active;
        internal static SceneData s_building;

        internal static void Register(int buildIndex, string name, Action build)
        {
            s_registered[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        internal static SceneData ActiveOrDefault
        {
            get
            {
                if (s_active == null)
                {
                    s_active = new SceneData { name = "Untitled", isLoaded = true };
                    s_loaded.Add(s_active);
                }
                return s_active;
            }
        }

        /// <summary>Every object of the loaded scenes, DontDestroyOnLoad included, inactive ones too.</summary>
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            return s_loaded.Concat(new[] { s_dontDestroyOnLoad }).ToArray().SelectMany(s => s.AllObjects());
        }

        /// <summary>The active objects of the loaded scenes, DontDestroyOnLoad included: an inactive object's subtree is
        /// skipped.</summary>
        internal static IEnumerable<GameObject> ActiveSceneObjects()
        {
            var stack = new Stack<Transform>();
            foreach (SceneData scene in s_loaded.Concat(new[] { s_dontDestroyOnLoad }).Reverse().ToArray())
                for (int i = scene.roots.Count - 1; i >= 0; i--) stack.Push(scene.roots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (!t.gameObject.m_activeSelf || t.gameObject.m_destroyed) continue;
                yield return t.gameObject;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.m_scene == null || root.m_scene == s_dontDestroyOnLoad) return;
            root.m_scene.roots.Remove(root);
            SetScene(root.transform, s_dontDestroyOnLoad);
            s_dontDestroyOnLoad.roots.Add(root);
        }

        static void SetScene(Transform t, SceneData scene)
        {
            t.gameObject.m_scene = scene;
            foreach (Transform child in t.m_children) SetScene(child, scene);
        }

        public static Scene GetActiveScene() { return new Scene(ActiveOrDefault); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_data == null || !scene.m_data.isLoaded) return false;
            s_active = scene.m_data;
            return true;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(s_loaded.FirstOrDefault(s => s.buildIndex == buildIndex && s.isLoaded));
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_registered.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { m_work = () => Build(sceneBuildIndex, mode) };
            EngineLoop.s_pendingOperations.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation { m_work = () => Unload(scene.m_data) };
            EngineLoop.s_pendingOperations.Add(op);
            return op;
        }

        internal static void UnloadAll()
        {
            foreach (SceneData loaded in s_loaded.ToArray()) Unload(loaded);
            foreach (GameObject root in s_dontDestroyOnLoad.roots.ToArray()) EngineLoop.DestroyNow(root);
            s_active = null;
        }

        static void Unload(SceneData scene)
        {
            if (scene == null || !scene.isLoaded) return;
            foreach (GameObject root in scene.roots.ToArray()) EngineLoop.DestroyNow(root);
            scene.isLoaded = false;
            s_loaded.Remove(scene);
            if (s_active == scene) s_active = s_loaded.FirstOrDefault();
        }

        static void Build(int buildIndex, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData loaded in s_loaded.ToArray()) Unload(loaded);
            KeyValuePair<string, Action> entry = s_registered[buildIndex];
            var scene = new SceneData { buildIndex = buildIndex, name = entry.Key, building = true };
            s_building = scene;
            try
            {
                entry.Value();
                SceneReferences.FillScene(scene);
            }
            finally
            {
                s_building = null;
                scene.building = false;
            }
            scene.isLoaded = true;
            s_loaded.Add(scene);
            if (mode == LoadSceneMode.Single) s_active = scene;
            Time.s_levelLoadTime = Time.s_time;
            foreach (GameObject root in scene.roots.ToArray()) EngineLoop.ActivateTree(root);
        }
    }
}
