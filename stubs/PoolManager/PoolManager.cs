// Stand-in for PathologicalGames' PoolManager: named spawn pools that re-use instances of their prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        // A destroyed pool is gone, as in Unity.
        public SpawnPool this[string poolName]
        {
            get
            {
                if (_pools.TryGetValue(poolName, out var pool) && pool != null) return pool;
                throw new KeyNotFoundException("PoolManager has no pool named '" + poolName + "'");
            }
        }

        // The pool lives on a new GameObject of the same name.
        public SpawnPool Create(string poolName)
        {
            var pool = new GameObject(poolName).AddComponent<SpawnPool>();
            pool.poolName = poolName;
            Add(pool);
            return pool;
        }

        internal void Add(SpawnPool pool) => _pools[pool.poolName] = pool;
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab) { this.prefab = prefab; }
    }

    // A pool put in a scene registers itself under poolName (or its GameObject's name) when it wakes.
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<string, PrefabPool> _prefabPools = new Dictionary<string, PrefabPool>();
        readonly Dictionary<Transform, PrefabPool> _owners = new Dictionary<Transform, PrefabPool>();

        public Transform group => transform;

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools.Add(this);
        }

        // Registers the prefab under its name and makes `preloadAmount` inactive instances in the group.
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            _prefabPools[prefabPool.prefab.name] = prefabPool;
            while (prefabPool.despawned.Count < prefabPool.preloadAmount)
            {
                var inst = Make(prefabPool);
                inst.gameObject.SetActive(false);
                prefabPool.despawned.Add(inst);
            }
        }

        // Re-uses a despawned instance of the prefab or makes a new one; it comes out active in the group, at the origin.
        public Transform Spawn(string prefabName)
        {
            if (!_prefabPools.TryGetValue(prefabName, out var prefabPool))
                throw new KeyNotFoundException("SpawnPool '" + poolName + "' has no prefab named '" + prefabName + "'");
            Transform inst = null;
            while (inst == null && prefabPool.despawned.Count > 0)
            {
                inst = prefabPool.despawned[0];
                prefabPool.despawned.RemoveAt(0);
            }
            if (inst == null) inst = Make(prefabPool);
            prefabPool.spawned.Add(inst);
            inst.SetParent(group);
            inst.position = Vector3.zero;
            inst.rotation = Quaternion.identity;
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform instance) => Despawn(instance, group);

        // Deactivates the instance and moves it under `parent`; one not spawned by this pool is refused with an error.
        public void Despawn(Transform instance, Transform parent)
        {
            if (!_owners.TryGetValue(instance, out var prefabPool) || !prefabPool.spawned.Remove(instance))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " is not spawned from this pool (already despawned?)");
                return;
            }
            prefabPool.despawned.Add(instance);
            instance.gameObject.SetActive(false);
            instance.SetParent(parent);
        }

        Transform Make(PrefabPool prefabPool)
        {
            var inst = Instantiate(prefabPool.prefab, group);
            inst.name = prefabPool.prefab.name;
            _owners[inst] = prefabPool;
            return inst;
        }
    }
}
