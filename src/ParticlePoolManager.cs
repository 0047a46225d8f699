/*
 * Creates a pool of one instance for each of the four UI effect prefabs on Awake and exposes
 * itself through a static Instance field. PlayParticle takes an instance from a pool, applies its
 * pool settings and can start the effect right away.
 */
using NorlaNex.Pooling;
using UnityEngine;

public class ParticlePoolManager : MonoBehaviour
{
    public static ParticlePoolManager Instance;

    public UIEffectPlayer Particle_SlotOpen;
    public UIEffectPlayer Particle_SlotClose;
    public UIEffectPlayer Particle_SlotLoop;
    public UIEffectPlayer Particle_NotEnoughCoin;

    public void Awake()
    {
        // If more than one of these components exists, the last one to run Awake is the one
        // Instance points to.
        Instance = this;

        Particle_SlotOpen.CreatePool(1);
        Particle_SlotClose.CreatePool(1);
        Particle_SlotLoop.CreatePool(1);
        Particle_NotEnoughCoin.CreatePool(1);
    }

    public UIEffectPlayer PlayParticle(UIEffectPlayer prefab, Transform targetPparent, bool playAuto = true)
    {
        var obj = prefab.Spawn(Vector3.zero, targetPparent);

        obj.PoolSetting(true, true);
        if (playAuto)
        {
            obj.PlayEffect(true);
        }

        return obj;
    }
    
    public UIEffectPlayer PlayParticle(GameObject prefab, bool playAuto = true)
    {
        var obj = prefab.Spawn().GetComponent<UIEffectPlayer>();

        obj.PoolSetting(true, true);

        if (playAuto)
        {
            obj.PlayEffect(true);
        }

        return obj;
    }
}
