/*
 * Slides this object from a start transform toward a possibly moving target, one fixed step per
 * frame, and fires a one-shot callback on arrival. Both endpoints are re-read every frame, so the
 * path follows them while they move.
 */
using System;
using UnityEngine;

public class Follower : MonoBehaviour {

    [SerializeField]
    Transform followTarget;
    [SerializeField]
    Transform startTarget;
    [SerializeField]
    float duration;

    float _currentDuration = 0;
    float _durationInterval = 0;
    float _distanceRate = 0;

    Action OnArrive = null;

    public void SetTarget(Transform startTarget, Transform target, float duration, float distanceRate = 1, Action OnArrive = null)
    {
        this.startTarget = startTarget;
        this.followTarget = target;
        this.duration = duration;
        this.OnArrive = OnArrive;
        _distanceRate = distanceRate;
        // The step assumes about 60 frames per second: duration 1 gives 0.016 per frame, so about
        // 63 frames to reach 1. The real time therefore varies with frame rate.
        _durationInterval = 0.016f / duration;
    }

    void Update()
    {
        if(followTarget != null)
        {
            // Lerp clamps its factor to 1, so overshooting by the last step still lands exactly on
            // the target.
            this.transform.position = Vector3.Lerp(startTarget.position, followTarget.position, _currentDuration);
            if(_currentDuration < 1)
            {
                _currentDuration += _durationInterval;
            }
            else
            {
                if(OnArrive != null)
                {
                    // The callback is cleared after it runs, so it fires once even though Update
                    // keeps running at progress 1.
                    OnArrive();
                    OnArrive = null;
                }
            }
        }
    }

    /// <summary>
    /// Clearing the target stops Update from moving the object, and progress restarts from 0.
    /// </summary>
    void OnDisable()
    {
        followTarget = null;
        _currentDuration = 0;
    }
}
