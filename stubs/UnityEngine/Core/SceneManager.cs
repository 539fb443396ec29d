// Stand-in for Unity's SceneManagement: scenes come from a build list that the host registers, each with
// the code that builds its objects. Loads and unloads finish on a later frame, as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
        internal bool isLoaded, building, unloading;
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name { get { return data?.name; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            internal SceneData scene;
            internal AsyncOperation op;
            internal bool unload;
            internal Action build;
        }

        static readonly Dictionary<int, KeyValuePair<string, Action>> s_BuildList = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static SceneData s_Active, s_Building;
        internal static readonly Scene DontDestroyOnLoadScene = new Scene(new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true });

        public static int sceneCount { get { return s_Loaded.Count; } }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Loaded[index]);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !s_Loaded.Contains(scene.data))
            {
                Debug.LogError("SetActiveScene failed: the scene '" + scene.name + "' is not loaded.");
                return false;
            }
            s_Active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var entry = s_BuildList.Where(e => e.Value.Key == sceneName).Select(e => (int?)e.Key).FirstOrDefault();
            if (entry == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            RequestLoad(entry.Value, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!s_BuildList.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return RequestLoad(sceneBuildIndex, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = s_Loaded.FirstOrDefault(s => s.name == sceneName && !s.unloading);
            if (scene == null)
            {
                Debug.LogError("Scene '" + sceneName + "' can't be unloaded: it is not loaded.");
                return null;
            }
            // Unloading the last loaded scene goes ahead here; Unity refuses it and returns null.
            return RequestUnload(scene);
        }

        // ---- host side ----

        internal static void Register(string name, int buildIndex, Action build)
        {
            s_BuildList[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        internal static AsyncOperation RequestLoad(int buildIndex, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var other in s_Loaded.Where(s => !s.unloading).ToList()) RequestUnload(other);
            var entry = s_BuildList[buildIndex];
            var scene = new SceneData { name = entry.Key, buildIndex = buildIndex };
            s_Loaded.Add(scene);
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { scene = scene, op = op, build = entry.Value });
            return op;
        }

        static AsyncOperation RequestUnload(SceneData scene)
        {
            scene.unloading = true;
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { scene = scene, op = op, unload = true });
            return op;
        }

        internal static void ResetAll()
        {
            s_BuildList.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_Building = null;
        }

        internal static Scene SceneForNewObjects()
        {
            return new Scene(s_Building ?? s_Active);
        }

        internal static bool IsBuilding(Scene scene)
        {
            return scene.data != null && scene.data.building;
        }

        /// <summary>Finishes the loads and unloads asked for before this frame; objects of a loaded scene get
        /// Awake and OnEnable only once the whole scene is built.</summary>
        internal static void ProcessPending()
        {
            var batch = s_Pending.ToList();
            s_Pending.Clear();
            foreach (var p in batch)
            {
                if (p.unload) Unload(p.scene);
                else Build(p.scene, p.build);
                p.op.isDone = true;
            }
        }

        static void Unload(SceneData scene)
        {
            foreach (var go in Host.AllGameObjects().Where(g => g.transform.parent == null && g.scene.data == scene).ToList())
                Host.DestroyNow(go);
            s_Loaded.Remove(scene);
            scene.isLoaded = false;
            if (s_Active == scene) s_Active = s_Loaded.FirstOrDefault(s => s.isLoaded);
        }

        static void Build(SceneData scene, Action build)
        {
            if (!s_Loaded.Contains(scene)) return;
            s_Building = scene;
            scene.building = true;
            try
            {
                build?.Invoke();
            }
            finally
            {
                scene.building = false;
                s_Building = null;
            }
            scene.isLoaded = true;
            if (s_Active == null) s_Active = scene;
            foreach (var go in Host.AllGameObjects().Where(g => g.transform.parent == null && g.scene.data == scene).ToList())
                Host.WakeTree(go.transform);
        }
    }
}
