// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager; loading a scene runs a builder the host registered), not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name, path;
        public bool loaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal SceneData _d;
        internal Scene(SceneData d) { _d = d; }
        public string name => _d?.name;
        public string path => _d?.path;
        public bool isLoaded => _d != null && _d.loaded;
        public GameObject[] GetRootGameObjects() => _d?.roots.ToArray() ?? Array.Empty<GameObject>();
        public PhysicsScene GetPhysicsScene() => new PhysicsScene(this);
        public static bool operator ==(Scene a, Scene b) => a._d == b._d;
        public static bool operator !=(Scene a, Scene b) => a._d != b._d;
        public override bool Equals(object o) => o is Scene s && s._d == _d;
        public override int GetHashCode() => _d?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> _loaded = new List<SceneData>();
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static readonly List<(SceneData scene, Action builder, AsyncOperation op)> _pending = new List<(SceneData, Action, AsyncOperation)>();
        static SceneData _active, _ddol, _building;

        internal static SceneData Target => _building ?? Active;
        static SceneData Active => _active ??= New("Boot");
        internal static SceneData Ddol => _ddol ??= new SceneData { name = "DontDestroyOnLoad", path = "" };
        internal static IEnumerable<SceneData> AllScenes()
        {
            var l = new List<SceneData>(_loaded);
            if (_ddol != null) l.Add(_ddol);
            return l;
        }
        internal static void Reset()
        {
            _loaded.Clear(); _builders.Clear(); _pending.Clear(); _ddol = null; _building = null;
            _active = New("Boot");
        }
        static SceneData New(string name)
        {
            var d = new SceneData { name = name, path = $"Assets/Scenes/{name}.unity" };
            _loaded.Add(d);
            return d;
        }

        public static Scene GetSceneByName(string name) => new Scene(_loaded.Find(d => d.name == name || d.path == name));
        public static Scene GetSceneByPath(string path) => new Scene(_loaded.Find(d => d.path == path));

        public static void RegisterBuilder(string sceneName, Action builder) => _builders[sceneName] = builder;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);
        /// <summary>
        /// LoadSceneAsync takes the same path, so a Single async load is built before the call
        /// returns. In Unity that work runs over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);

        // a single load builds at once; an additive one, as in Unity, at the start of the next frame (listed meanwhile, not loaded)
        static AsyncOperation Load(string sceneName, LoadSceneMode mode)
        {
            string name = sceneName.Contains('/') ? Path.GetFileNameWithoutExtension(sceneName) : sceneName;
            if (!_builders.TryGetValue(name, out var builder))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var old = mode == LoadSceneMode.Single ? _loaded.ToArray() : Array.Empty<SceneData>();
            var scene = New(name);
            var op = new AsyncOperation();
            if (mode == LoadSceneMode.Additive)
            {
                scene.loaded = false;
                op._done = false;
                _pending.Add((scene, builder, op));
                return op;
            }
            // A Single load here unloads the old scenes and builds the new one before returning.
            // Unity completes even a synchronous LoadScene in the next frame.
            _active = scene;
            foreach (var d in old) Unload(d);
            Build(scene, builder);
            return op;
        }

        internal static void FinishLoads()
        {
            var pending = _pending.ToArray();
            _pending.Clear();
            foreach (var (scene, builder, op) in pending)
            {
                if (!_loaded.Contains(scene)) continue;
                scene.loaded = true;
                Build(scene, builder);
                try { op.Complete(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Build(SceneData scene, Action builder)
        {
            var outer = _building;
            _building = scene;
            Engine._loading++;
            try { builder(); }
            finally
            {
                Engine._loading--;
                _building = outer;
                if (Engine._loading == 0) Engine.WakeDeferred();
            }
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scene._d == _ddol || _loaded.Count < 2) return null;
            // This stub destroys the scene's roots right away. Unity's UnloadSceneAsync does the
            // unloading over later frames.
            Unload(scene._d);
            return new AsyncOperation();
        }
        static void Unload(SceneData d)
        {
            foreach (var g in d.roots.ToArray()) Engine.DestroyNow(g);
            d.loaded = false;
            _loaded.Remove(d);
            if (_active == d) _active = _loaded.Count > 0 ? _loaded[0] : null;
        }

        /// <summary>
        /// Unity moves only root GameObjects and reports an error when given a child. This stub
        /// moves the child's whole root hierarchy instead.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => MoveToScene(go.transform.root.gameObject, scene._d);
        internal static void MoveToScene(GameObject root, SceneData d)
        {
            if (root._scene == d || d == null) return;
            root._scene.roots.Remove(root);
            d.roots.Add(root);
            SetScene(root, d);
        }
        internal static void SetScene(GameObject g, SceneData d)
        {
            g._scene = d;
            foreach (var t in g.transform._children) SetScene(t._go, d);
        }
    }
}
