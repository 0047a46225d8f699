// Stand-in for UnityEngine's Animator, clips and ParticleSystem: state as data, no playback.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        // Every trigger set on this animator, in order, for the example and tests to read.
        [NonSerialized] public readonly List<string> Triggers = new List<string>();

        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetTrigger(string name) { Triggers.Add(name); }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        // Unity's defaults for a new system: five seconds, looping.
        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true;
        bool playing;
        float startTime;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get => system.duration; set => system.duration = value; }
            public bool loop { get => system.loop; set => system.loop = value; }
        }

        public MainModule main => new MainModule(this);

        // Playing until stopped, or, when not looping, until its duration has passed.
        public bool isPlaying => playing && (loop || Time.time - startTime < duration);

        // Seconds into the current cycle; setting it moves the start of the cycle.
        public float time
        {
            get => !playing ? 0f : loop && duration > 0f ? (Time.time - startTime) % duration : Mathf.Min(Time.time - startTime, duration);
            set => startTime = Time.time - value;
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.playing = true;
                p.startTime = Time.time;
            }
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem p in Systems(withChildren))
                p.playing = false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
