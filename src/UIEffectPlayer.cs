/*
 * Plays a particle effect and disposes of it when it is stopped or its duration runs out. Objects
 * from a pool go back to it, and others are destroyed; PoolSetting chooses the mode.
 */
using System.Collections;

using NorlaNex.Pooling;

using UnityEngine;

public class UIEffectPlayer : MonoBehaviour
{
    [SerializeField]
    bool playWithChild = true;

    bool CreatedFromPool;
    bool AutoReturnToPool;

    [SerializeField]
    SortingLayer layer;

    [SerializeField]
    int sortingOrder;

    [SerializeField]
    ParticleSystem particle;

    Coroutine coAutoReturn = null;

    public void PoolSetting(bool createFromPool, bool autoReturn = true)
    {
        CreatedFromPool = createFromPool;
        AutoReturnToPool = autoReturn;
    }

    public bool IsPlayingEffect
    {
        get { return particle.isPlaying; }
    }

    /// <summary>
    /// Returns the particle's main duration, or 0 without playing anything when no particle is
    /// assigned.
    /// </summary>
    public float PlayEffect(bool autoReturn)
    {
        if (!particle)
        {
            return 0f;
        }

        gameObject.SetActive(true);
        particle.Play(playWithChild);

        if (autoReturn)
        {
            // With autoReturn the effect is disposed of after one duration, even if the particle
            // loops.
            coAutoReturn = StartCoroutine(CoAutoReturn(particle.main.duration));
        }
        return particle.main.duration;
    }

    public virtual void StopEffect(ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmittingAndClear)
    {
        if (particle != null)
        {
            particle.Stop(playWithChild, stopBehavior);
        }

        DoRecycleControl();
    }

    IEnumerator CoAutoReturn(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        DoRecycleControl();
        coAutoReturn = null;
    }

    /// <summary>
    /// If the particle is still playing, StopEffect stops it and comes back here, and that second
    /// pass recycles it.
    /// </summary>
    void DoRecycleControl()
    {
        if (particle.isPlaying)
        {
            StopEffect();
            return;
        }

        DoRecycle();
    }

    void DoRecycle()
    {
        if (!CreatedFromPool)
        {
            Destroy(this.gameObject);
            return;
        }

        if (coAutoReturn != null)
        {
            StopCoroutine(coAutoReturn);
        }
        coAutoReturn = null;
        // Rewinding to time 0 makes a reused object start its effect from the beginning.
        particle.time = 0;
        this.gameObject.Recycle();
    }
}
