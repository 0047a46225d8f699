/*
 * Creates named PoolManager spawn pools for blocks, tiles and effects on Awake, preloading
 * instances of each prefab listed in the block and effect databases. It then hands out and takes
 * back instances by prefab name. Each Get or Return call looks its pool up again by name in
 * PoolManager.Pools, so the pools must have been created in Awake before any such call.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class HSPoolManager : Singleton<HSPoolManager>
{
    private SpawnPool effectPool;
    [SerializeField] BlockSpecDB _blockSpecDB;
    [SerializeField] EffectDB _effectDB;

    void Awake()
    {
        CreateBlockPool();
        CreateEffectPool();
    }

    #region Block

    public Transform GetBlock(string prefabName)
    {
        var spawnPool = PoolManager.Pools[GameDefine.BLOCK_POOL_NAME];
        var ret = spawnPool.Spawn(prefabName);

        return ret;
    }

    public void ReturnBlock(Block block)
    {
        var spawnPool = PoolManager.Pools[GameDefine.BLOCK_POOL_NAME];
        // Despawn is given the pool's group transform as parent, putting the instance back under
        // that group.
        spawnPool.Despawn(block.transform, spawnPool.group);
    }

    #endregion

    #region Effect

    public Transform GetEffect(string prefabName)
    {
        var spawnPool = PoolManager.Pools[GameDefine.EFFECT_POOL_NAME];


        var ret = spawnPool.Spawn(prefabName);

        return ret;
    }


    public void ReturnEffect(GameObject effect)
    {
        var spawnPool = PoolManager.Pools[GameDefine.EFFECT_POOL_NAME];
        spawnPool.Despawn(effect.transform, spawnPool.group);
    }

    #endregion


    #region 생성

    void CreateBlockPool()
    {
        effectPool = PoolManager.Pools.Create(GameDefine.BLOCK_POOL_NAME);
        // Pool groups are parented under this manager's transform.
        effectPool.group.parent = transform;
        SpawnPool tilePool = PoolManager.Pools.Create("TilePool");
        tilePool.group.parent = transform;

        List<string> listNames = new List<string>();

        foreach (var blockSpec in _blockSpecDB.blockSpecList)
        {
            Transform pTransform = blockSpec.prefab.transform;

            // Prefab names deduplicate the list, so block specs sharing a prefab create one
            // PrefabPool, and a later prefab with an already-seen name is skipped.
            if (listNames.Contains(pTransform.name) == false)
            {
                // Prefabs carrying a Tile component go to TilePool, all others to the block pool.
                PrefabPool prefabPool = new PrefabPool(pTransform);

                if (pTransform.name == "GeneralBlock")
                {
                    prefabPool.preloadAmount = 70;
                }
                else
                {
                    prefabPool.preloadAmount = 5;
                }

                (pTransform.GetComponent<Tile>() != null ? tilePool : effectPool).CreatePrefabPool(prefabPool);
                listNames.Add(pTransform.name);
            }
        }
    }

    void CreateEffectPool()
    {
        effectPool = PoolManager.Pools.Create(GameDefine.EFFECT_POOL_NAME);
        effectPool.group.parent = transform;

        List<string> listNames = new List<string>();

        foreach (var prefab in _effectDB.effectPrefabList)
        {
            Transform pTransform = prefab.transform;

            if (listNames.Contains(pTransform.name) == false)
            {
                PrefabPool prefabPool = new PrefabPool(pTransform);
                prefabPool.preloadAmount = 5;

                // FX_Block preloads 18 instances; every other effect prefab keeps the 5 set above.
                if (pTransform.name == "FX_Block")
                {
                    prefabPool.preloadAmount = 18;
                }

                effectPool.CreatePrefabPool(prefabPool);
                listNames.Add(pTransform.name);
            }
        }
    }

    #endregion
}
