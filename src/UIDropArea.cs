/*
 * Reports whether a point lies within 200 units of this area, and keeps a pooled highlight
 * particle running while it does.
 */
using UnityEngine;


public class UIDropArea : MonoBehaviour
{
    const float Tolerance = 200f;

    RectTransform myTrans;

    UIEffectPlayer effect = null;

    void Awake()
    {
        myTrans = GetComponent<RectTransform>();
    }

    /// <summary>
    /// 영역안에 들어왔는지 체크
    /// </summary>
    /// <returns></returns>
    public bool AmIInDropArea(Vector3 pos)
    {
        float dist = Vector3.Distance(myTrans.anchoredPosition, pos);

        // The test is strictly less than, so a point 150 away counts and one exactly 200 away does
        // not.
        if (dist < Tolerance)
        {
            PlayEffect();
            return true;
        }
        else
        {
            if(effect != null && effect.IsPlayingEffect)
            {
                ReturnEffect();
            }

        }

        return false;
    }

    public void DropSuccess()
    {
        ReturnEffect();
    }

    void ReturnEffect()
    {
        if (effect != null)
        {
            effect.StopEffect(ParticleSystemStopBehavior.StopEmittingAndClear);
            // Dropping the reference makes the next PlayEffect take a fresh effect from the pool.
            effect = null;
        }
    }

    void PlayEffect()
    {
        if (effect == null)
        {
            effect = ParticlePoolManager.Instance.PlayParticle(ParticlePoolManager.Instance.Particle_SlotLoop,myTrans , false);
        }

        // This runs on every drag move, so the effect is restarted only once it has stopped.
        if (!effect.IsPlayingEffect)
        {
            Debug.Log("영역 안에 들어옴 연출 시작");
            effect.PlayEffect(false);
        }


    }
}
