// Stand-in for Unity's scenes: the example registers a builder a scene name; loads run at the
// start of the next frame, then the scene's objects get Awake and OnEnable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }

        /// <summary>
        /// Only 0 or 1 here; Unity's progress climbs while loading and reaches 0.9 before
        /// activation, then 1.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                    value(this);
                else
                    _completed += value;
            }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            isDone = true;
            _completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public enum LocalPhysicsMode
    {
        None,
        Physics2D,
        Physics3D
    }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;

        public LoadSceneParameters(LoadSceneMode mode)
        {
            loadSceneMode = mode;
            localPhysicsMode = LocalPhysicsMode.None;
        }

        public LoadSceneParameters(LoadSceneMode mode, LocalPhysicsMode physicsMode)
        {
            loadSceneMode = mode;
            localPhysicsMode = physicsMode;
        }
    }

    internal sealed class SceneData
    {
        internal readonly List<GameObject> Roots = new List<GameObject>();
        internal string Name;
        internal bool IsLoaded;
        internal LocalPhysicsMode PhysicsMode;
        internal int Handle;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal SceneData Data;

        internal Scene(SceneData data)
        {
            Data = data;
        }

        public string name => Data?.Name;

        public bool isLoaded => Data != null && Data.IsLoaded;

        public int handle => Data?.Handle ?? 0;

        public bool IsValid() => Data != null;

        internal LocalPhysicsMode PhysicsMode => Data?.PhysicsMode ?? LocalPhysicsMode.None;

        public bool Equals(Scene other) => Data == other.Data;

        public override bool Equals(object obj) => obj is Scene other && Equals(other);

        public override int GetHashCode() => handle;

        public static bool operator ==(Scene a, Scene b) => a.Equals(b);

        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);

        public override string ToString() => name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static readonly List<Action> _pending = new List<Action>();
        private static readonly SceneData _dontDestroyOnLoad = new SceneData { Name = "DontDestroyOnLoad", IsLoaded = true, Handle = -1 };
        private static SceneData _active;
        private static SceneData _building;
        private static int _nextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => _loaded.Count;

        /// <summary>Not Unity's: the example registers what builds each scene's objects.</summary>
        public static void RegisterScene(string name, Action builder) => _builders[name] = builder;

        public static Scene GetActiveScene() => new Scene(_active);

        public static Scene GetSceneAt(int index) => new Scene(_loaded[index]);

        public static Scene GetSceneByName(string name) => new Scene(_loaded.LastOrDefault(s => s.Name == name));

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(sceneName, new LoadSceneParameters(mode));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(sceneName, new LoadSceneParameters(mode));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters)
        {
            if (!_builders.ContainsKey(sceneName))
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");

            var operation = new AsyncOperation();
            _pending.Add(() =>
            {
                Load(sceneName, parameters);
                operation.Complete();
            });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Nothing here stops the last loaded scene from being unloaded, which Unity refuses.
            if (!scene.isLoaded)
                return null;

            var operation = new AsyncOperation();
            _pending.Add(() =>
            {
                Unload(scene.Data);
                operation.Complete();
            });
            return operation;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null)
                throw new ArgumentException("Gameobject is not a root in a scene");

            RemoveRoot(go);
            go.SceneRef = scene;
            AddRoot(go);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go) =>
            MoveGameObjectToScene(go, new Scene(_dontDestroyOnLoad));

        internal static void ProcessPending()
        {
            Action[] pending = _pending.ToArray();
            _pending.Clear();

            foreach (Action action in pending)
                action();
        }

        private static void Load(string sceneName, LoadSceneParameters parameters)
        {
            if (parameters.loadSceneMode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in _loaded.ToArray())
                    Unload(loaded);
            }

            var data = new SceneData
            {
                Name = sceneName,
                IsLoaded = true,
                PhysicsMode = parameters.localPhysicsMode,
                Handle = ++_nextHandle
            };
            _loaded.Add(data);

            if (_active == null || parameters.loadSceneMode == LoadSceneMode.Single)
                _active = data;

            SceneData previousBuilding = _building;
            _building = data;
            Runtime.Suspended++;

            try
            {
                _builders[sceneName]();
            }
            finally
            {
                Runtime.Suspended--;
                _building = previousBuilding;
            }

            Runtime.Awaken(data.Roots.ToArray());
            sceneLoaded?.Invoke(new Scene(data), parameters.loadSceneMode);
        }

        private static void Unload(SceneData data)
        {
            foreach (GameObject root in data.Roots.ToArray())
                Runtime.DestroyNow(root);

            data.IsLoaded = false;
            _loaded.Remove(data);

            if (_active == data)
                _active = _loaded.FirstOrDefault();
        }

        internal static IEnumerable<GameObject> AllRootObjects() =>
            _loaded.SelectMany(s => s.Roots).Concat(_dontDestroyOnLoad.Roots).ToArray();

        internal static void AddNew(GameObject go)
        {
            if (Runtime.BuildingAssets)
            {
                go.IsAsset = true;
                return;
            }

            go.SceneRef = new Scene(_building ?? _active ?? _dontDestroyOnLoad);
            AddRoot(go);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!go.IsAsset && go.SceneRef.Data != null && !go.SceneRef.Data.Roots.Contains(go))
                go.SceneRef.Data.Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => go.SceneRef.Data?.Roots.Remove(go);
    }
}
