namespace BRIREVAN
{
    using System.Collections.Generic;
    using Events;
    using UnityEngine;

    /// <summary>
    /// Keeps inactive copies of prefabs loaded by Resources path, for example "Braletix/Token",
    /// so they can be spawned and recycled without instantiating every time. It lives in the
    /// scene; when it starts it raises ObjectPoolCreateEvent so components that came first can
    /// fill their pools.
    /// </summary>
    public class ObjectPool : BehaviourBase
    {
        /// <summary>
        /// Instance
        /// </summary>
        private static ObjectPool instance = null;

        /// <summary>
        /// Inactive copies by prefab path.
        /// </summary>
        private readonly Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();

        /// <summary>
        /// The prefab path of every copy made, so Recycle knows its pool.
        /// </summary>
        private readonly Dictionary<GameObject, string> prefabOf = new Dictionary<GameObject, string>();

        /// <summary>
        /// Found with FindObjectOfType on first access and cached. Null when the scene has no
        /// ObjectPool.
        /// </summary>
        public static ObjectPool Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (ObjectPool) FindObjectOfType(typeof(ObjectPool));
                }
                return instance;
            }
        }

        private void Awake()
        {
            Log.Debug($"ObjectPool.Awake()");
            instance = this;
        }

        private void Start()
        {
            Events.Raise(new ObjectPoolCreateEvent());
        }

        /// <summary>
        /// Makes sure at least size inactive copies of the prefab are in its pool.
        /// </summary>
        public void CreatePool(string prefab, int size)
        {
            Log.Debug($"ObjectPool.CreatePool(prefab: {prefab}, size: {size})");
            var pool = Pool(prefab);
            while (pool.Count < size)
            {
                var go = Create(prefab);
                if (go == null)
                {
                    return;
                }
                go.SetActive(false);
                pool.Push(go);
            }
        }

        /// <summary>
        /// Takes an inactive copy from the prefab's pool, or makes a new one when the pool is
        /// empty, and activates it. Null when the prefab cannot be loaded.
        /// </summary>
        public GameObject Spawn(string prefab)
        {
            var pool = Pool(prefab);
            GameObject go = null;
            // Copies destroyed with the scene they were moved to are skipped.
            while (go == null && pool.Count > 0)
            {
                go = pool.Pop();
            }
            if (go == null)
            {
                go = Create(prefab);
                if (go == null)
                {
                    return null;
                }
            }
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Deactivates the object and returns it to its pool; recycling it twice does nothing. An
        /// object that no pool made is destroyed instead.
        /// </summary>
        public void Recycle(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            string prefab;
            if (!prefabOf.TryGetValue(go, out prefab))
            {
                Log.Warning($"ObjectPool.Recycle(go: {go.name}) not made by the pool, destroying it");
                Destroy(go);
                return;
            }
            var pool = Pool(prefab);
            if (pool.Contains(go))
            {
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(transform);
            pool.Push(go);
        }

        private Stack<GameObject> Pool(string prefab)
        {
            Stack<GameObject> pool;
            if (!pools.TryGetValue(prefab, out pool))
            {
                pool = new Stack<GameObject>();
                pools[prefab] = pool;
            }
            return pool;
        }

        private GameObject Create(string prefab)
        {
            var original = Resources.Load(prefab) as GameObject;
            if (original == null)
            {
                Log.Error($"ObjectPool.Create() failed to load prefab {prefab}");
                return null;
            }
            var go = Instantiate(original);
            go.transform.SetParent(transform);
            prefabOf[go] = prefab;
            return go;
        }
    }
}
