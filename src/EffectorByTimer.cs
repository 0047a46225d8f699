/*
 * Plays a triggered Animator state and runs a completion callback after a set time for that
 * trigger. Awake builds a table of seconds per trigger from the serialized dictionary and the
 * controller's clips. Play sets the trigger and starts a UniRx timer, which runs the stored
 * callback once when it fires. Starting a new play cancels the old timer but still runs its
 * pending callback first.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System;
using UniRx;
using UnityEngine.UI;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

public class EffectorByTimer : MonoBehaviour
{

    [SerializeField]
    private float duration;
    [SerializeField]
    private bool IsAutoDestroy;

    [SerializeField]
    private Transform childContainer;
    [SerializeField]
    private StringFloatDictionary triggerAndEndTimeDic;

    private Dictionary<AnimationClip, string> hasEventClips = new Dictionary<AnimationClip, string>();
    private Dictionary<string, float> dicAnimationTime = new Dictionary<string, float>(); // (string triggerName, float animationLength)
    private Dictionary<string, Action> dicAnimationCallBack = new Dictionary<string, Action>();

    private System.Action _onComplete;

    private IDisposable _completeTimer;
    private Animator _animator; // this effect's animator
    private IDisposable _lastTimer;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        AddAnimationEvent();
    }

    void Start()
    {
    }

    private void AddAnimationEvent()
    {
        var clips = _animator.runtimeAnimatorController.animationClips;

        var enumerator = triggerAndEndTimeDic.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var triggerName = enumerator.Current.Key;
            float customizedTime = enumerator.Current.Value;

            // Clips are matched by the name "FX_" plus the trigger name. If no clip matches, an
            // error is logged and the configured time is kept as it is.
            var clip = Array.Find(clips, pClip => pClip.name == "FX_" + triggerName);

            if (clip == null)
            {
                UnityEngine.Debug.LogError("It's not match trigger of Animation name in Effector Class");
            }

            // The effective time is the smaller of the configured time and the clip length, and
            // Infinity means the clip length. For a 1.5 s clip, 2.0 becomes 1.5 and 1.0 stays 1.0.
            if(clip != null && (float.IsInfinity(customizedTime) || clip.length < customizedTime))
                customizedTime = clip.length;

            dicAnimationTime[triggerName] =  customizedTime;
        }
    }

    public void Play(string triggerName, Action onComplete)
    {
        _animator.enabled = true;
        _animator.SetTrigger(triggerName);

        StartTimer(triggerName, onComplete);
    }

    private void StartTimer(string triggerName, Action onComplete)
    {
        if (_lastTimer != null)
            _lastTimer.Dispose();

        // The previous callback is run at once, so a play that is replaced before its timer fires
        // still reports completion.
        if (_onComplete != null)
            _onComplete();

        _onComplete = onComplete;

        // A trigger that is not in the dictionary makes this lookup throw.
        var time = dicAnimationTime[triggerName];
        // AddTo ties the subscription to this object, so destroying the object cancels the timer.
        _lastTimer = Observable.Timer(System.TimeSpan.FromSeconds(time)).Subscribe(_ =>
        {
            _lastTimer.Dispose();
            _lastTimer = null;

            OnEffectComplete();
        }).AddTo(this);
    }

    public void Stop()
    {
        _animator.enabled = false;
    }

    public void OnToPool()
    {
    }

    private void OnEffectComplete()
    {
        if (_onComplete != null)
        {
            _onComplete();
            // Clearing the callback keeps it from running twice, whether it fires here or when the
            // next StartTimer call replaces it.
            _onComplete = null;
        }
    }
    public void AddChild(Transform child)
	{
        child.SetParent(childContainer);
    }
}
