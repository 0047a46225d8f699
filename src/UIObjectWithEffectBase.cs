/*
 * Opens and closes a UI object with an optional particle effect and a short punch-scale, then
 * reports the end through the open or close event. Only one effect-wait coroutine runs at a time.
 */
using DG.Tweening;

using System;
using System.Collections;

using UnityEngine;

public class UIObjectWithEffectBase : UIObjectBase
{
    Coroutine currentCoroutine = null;

    protected UIEffectPlayer openEffect;
    protected UIEffectPlayer closeEffect;

    public Action eventOpenAnimationEnd;
    public Action eventCloseAnimationEnd;

    public override void UIOpen()
    {
        if (openEffect != null)
        {
            PlayEffect(openEffect, false);
        }

        PlayOpenAnimation(eventOpenAnimationEnd);
    }

    public override void UIClose()
    {
        if (closeEffect != null)
        {
            PlayEffect(closeEffect, false);
        }

        PlayCloseAnimation(eventCloseAnimationEnd);
    }

    IEnumerator CoEffectEvent(UIEffectPlayer effect, Action callback)
    {
        float playTime = 0;

        if (effect != null)
        {
            playTime = effect.PlayEffect(false);
        }
        else
        {
            playTime = 0;
        }

        yield return new WaitForSeconds(playTime);

        callback?.Invoke();
    }

    public void PlayEffect(UIEffectPlayer effect, bool autoReturnEffectPool, Action effectPlayEnd = null)
    {
        if (effect == null)
        {
            effectPlayEnd?.Invoke();
            return;
        }

        // Starting a new effect stops the previous wait, so that wait's callback is never invoked.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        currentCoroutine = StartCoroutine(CoEffectEvent(effect, effectPlayEnd));
    }

    public virtual void PlayOpenAnimation(Action endAnimation)
    {
        transform.DOKill();
        transform.localScale = Vector3.one;

        // Punches the scale by 10% for 0.25s and restores scale 1 at the end; DOKill first clears
        // a punch still running.
        transform.DOPunchScale(Vector3.one * 0.1f, 0.25f, 10, 1)
            .OnComplete(() =>
                {
                    transform.localScale = Vector3.one;
                });

        // The end callback runs at once, not after the punch finishes.
        endAnimation?.Invoke();
    }

    public virtual void PlayCloseAnimation(Action endAnimation)
    {
        transform.DOPunchScale(Vector3.one * 0.1f, 0.25f, 10, 1)
            .OnComplete(() =>
                {
                    transform.localScale = Vector3.one;
                });
        
        // Here too the end callback runs while the punch is still playing.
        endAnimation?.Invoke();
    }
}
