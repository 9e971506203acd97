// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are built by builders that the host
// registers under the scene's name; loading is additive and finishes at the next frame, as an async load does.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    internal class SceneData {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        /// <summary>
        /// This flag is never read: a pending load is built at the next frame even when it is
        /// false. In Unity, the load holds before activation and isDone stays false until the flag
        /// is set to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        internal SceneData data;
        internal Scene(SceneData _data) { data = _data; }
        public string name { get { return data?.name; } }
        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.ToArray(); }
        public void GetRootGameObjects(List<GameObject> _roots) { _roots.Clear(); if (data != null) _roots.AddRange(data.roots); }
        public static bool operator ==(Scene _a, Scene _b) { return _a.data == _b.data; }
        public static bool operator !=(Scene _a, Scene _b) { return _a.data != _b.data; }
        public override bool Equals(object _o) { return _o is Scene s && s.data == data; }
        public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
    }

    public static class SceneManager {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<KeyValuePair<SceneData, AsyncOperation>> loads = new List<KeyValuePair<SceneData, AsyncOperation>>();
        static readonly List<KeyValuePair<SceneData, AsyncOperation>> unloads = new List<KeyValuePair<SceneData, AsyncOperation>>();
        static SceneData active;
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

        /// <summary>The host registers the code that builds a scene (Unity's scene asset).</summary>
        public static void Register(string _name, Action _builder) { builders[_name] = _builder; }

        public static int sceneCount { get { return scenes.Count; } }
        public static Scene GetSceneAt(int _index) { return new Scene(scenes[_index]); }
        public static bool SetActiveScene(Scene _scene) {
            if (_scene.data == null || !scenes.Contains(_scene.data)) return false;
            active = _scene.data;
            return true;
        }

        internal static SceneData ActiveData() {
            if (active == null || !scenes.Contains(active)) {
                if (scenes.Count == 0) scenes.Add(new SceneData { name = "Untitled" });
                active = scenes[0];
            }
            return active;
        }

        internal static IEnumerable<SceneData> AllData() {
            foreach (SceneData s in scenes.ToArray()) yield return s;
            yield return DontDestroyScene;
        }

        public static AsyncOperation LoadSceneAsync(string _name, LoadSceneMode _mode = LoadSceneMode.Single) {
            if (!builders.ContainsKey(_name)) {
                Debug.LogError("Scene '" + _name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            loads.Add(new KeyValuePair<SceneData, AsyncOperation>(new SceneData { name = _name }, op));
            // The old scenes' roots are destroyed at this call, before the new scene is built. In
            // Unity, a single-mode load removes the old scenes only when the new one activates.
            if (_mode == LoadSceneMode.Single) foreach (SceneData s in scenes.ToArray()) UnloadData(s);
            return op;
        }

        /// <summary>Loads a scene at once (the host's start, or SceneManager.LoadScene).</summary>
        public static void LoadScene(string _name) {
            // An unknown name throws here, whereas Unity logs an error and loads nothing. The
            // scene is also built at once beside the loaded ones, whereas Unity's LoadScene
            // defaults to single mode and replaces them at the next frame.
            if (!builders.ContainsKey(_name)) throw new ArgumentException("Scene '" + _name + "' has no builder");
            Build(new SceneData { name = _name });
        }

        static void Build(SceneData _scene) {
            scenes.Add(_scene);
            if (scenes.Count == 1 || (active != null && active.name == "Untitled" && active.roots.Count == 0)) {
                scenes.Remove(active); active = _scene;
            }
            SceneData outer = PlayerLoop.Loading;
            PlayerLoop.Loading = _scene;
            try { builders[_scene.name](); }
            finally { PlayerLoop.Loading = outer; }
            foreach (GameObject go in _scene.roots.ToArray()) go.Awaken();
        }

        internal static void RunLoads() {
            foreach (KeyValuePair<SceneData, AsyncOperation> l in loads.ToArray()) {
                loads.Remove(l);
                Build(l.Key);
                l.Value.isDone = true;
            }
        }

        public static AsyncOperation UnloadSceneAsync(string _name) {
            SceneData s = scenes.Find(x => x.name == _name);
            if (s == null) { Debug.LogError("Scene to unload is invalid"); return null; }
            return UnloadLoaded(s);
        }
        public static AsyncOperation UnloadSceneAsync(Scene _scene) { return _scene.data == null ? null : UnloadLoaded(_scene.data); }

        // as in Unity, the last loaded scene is not unloaded
        static AsyncOperation UnloadLoaded(SceneData _s) {
            if (scenes.Count - unloads.Count <= 1) { Debug.LogError("Unloading the last loaded scene " + _s.name + " is not supported"); return null; }
            return UnloadData(_s);
        }

        static AsyncOperation UnloadData(SceneData _s) {
            AsyncOperation op = new AsyncOperation();
            foreach (GameObject go in _s.roots.ToArray()) Object.Destroy(go);
            unloads.Add(new KeyValuePair<SceneData, AsyncOperation>(_s, op));
            return op;
        }

        internal static void RunUnloads() {
            foreach (KeyValuePair<SceneData, AsyncOperation> u in unloads.ToArray()) {
                unloads.Remove(u);
                scenes.Remove(u.Key);
                if (active == u.Key) active = scenes.Count > 0 ? scenes[0] : null;
                u.Value.isDone = true;
            }
        }

        internal static void Clear() {
            scenes.Clear(); loads.Clear(); unloads.Clear(); active = null;
            DontDestroyScene.roots.Clear();
        }
    }
}
