using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Plays an animator trigger on an effect and, when that clip's length has passed, calls the
/// completion listeners. The clip is found in the animator's controller by the trigger name (or
/// "FX_" + trigger, as EffectorByTimer names them); without one the effect lasts DEFAULT_DURATION.
/// The timer runs whether or not the object is active. Listeners stay until RemoveListener or
/// OnToPool.
/// </summary>
public class Effector : MonoBehaviour
{
    private const float DEFAULT_DURATION = 0.5f;

    private Action _onComplete;
    private IDisposable _timer;

    /// <summary>
    /// Plays the default animation (the controller's first clip).
    /// </summary>
    public void Play()
    {
        var animator = GetComponent<Animator>();
        if (animator != null)
            animator.enabled = true;
        StartTimer(GetClipLength(animator, null));
    }

    public void Play(string trigger)
    {
        var animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = true;
            animator.SetTrigger(trigger);
        }
        StartTimer(GetClipLength(animator, trigger));
    }

    public void AddOnCompleteListener(Action listener)
    {
        _onComplete += listener;
    }

    public void RemoveListener()
    {
        _onComplete = null;
    }

    public void OnToPool()
    {
        StopTimer();
        _onComplete = null;
    }

    // A new play replaces the pending one without completing it.
    private void StartTimer(float seconds)
    {
        StopTimer();
        _timer = Observable.Timer(TimeSpan.FromSeconds(seconds)).Subscribe(_ =>
        {
            _timer = null;
            if (_onComplete != null)
                _onComplete();
        }).AddTo(this);
    }

    private void StopTimer()
    {
        if (_timer != null)
        {
            _timer.Dispose();
            _timer = null;
        }
    }

    private static float GetClipLength(Animator animator, string trigger)
    {
        if (animator == null || animator.runtimeAnimatorController == null)
            return DEFAULT_DURATION;
        var clips = animator.runtimeAnimatorController.animationClips;
        if (clips == null || clips.Length == 0)
            return DEFAULT_DURATION;
        if (trigger == null)
            return clips[0].length;
        foreach (var clip in clips)
        {
            if (clip.name == trigger || clip.name == "FX_" + trigger)
                return clip.length;
        }
        return DEFAULT_DURATION;
    }
}
