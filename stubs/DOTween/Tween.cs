// Stand-in for DOTween's tweens and sequences (DG.Tweening), advanced by the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// DOTween's Ease has many more curves; this stub knows only these eight, and Evaluate reaches
    /// OutQuad through its default case, t*(2-t), which is also DOTween's default ease.
    /// </summary>
    public enum Ease { Linear, InSine, OutQuad, InBack, OutCirc, OutCubic, OutExpo, OutBounce }
    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// DOTween's PathMode also has TopDown2D and Sidescroller2D; DOPath in this stub does not read
    /// the mode at all.
    /// </summary>
    public enum PathMode { Ignore, Full3D }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, nested;
        internal int createdFrame = Time.frameCount;
        internal float position;

        internal abstract float Duration { get; }
        // Moves to `time` (seconds since this tween began, delay included); true once it has reached its end.
        internal abstract bool Goto(float time);
        internal abstract bool TargetGone();

        /// <summary>
        /// This stub has no pausing, so IsPlaying stays true from creation until the tween ends or
        /// is killed; in DOTween a paused tween also gives false.
        /// </summary>
        public bool IsPlaying() => active;

        public void Kill(bool complete = false)
        {
            if (!active || nested) return;
            if (complete)
            {
                Goto(delay + Duration);
                DOTween.Fire(onComplete);
            }
            active = false;
        }

        internal static bool Gone(object o) => o is UnityEngine.Object u && u == null;
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> _begin;
        readonly float _duration;
        Action<float> _apply;

        // `begin` runs once the delay is over: it reads the start value and returns the setter for a 0..1 progress.
        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            _duration = duration;
            _begin = begin;
            DOTween.Add(this);
        }

        internal override float Duration => _duration;
        internal override bool TargetGone() => Gone(target);

        internal override bool Goto(float time)
        {
            float t = time - delay;
            if (t < 0f) return false;
            if (_apply == null) _apply = _begin();
            bool done = t >= _duration - DOTween.Epsilon;
            _apply(done ? 1f : Evaluate(ease, t / _duration));
            return done;
        }

        static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2f - t);
            }
        }
    }

    public class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }

        readonly List<Item> _items = new List<Item>();
        float _duration;

        internal Sequence() { DOTween.Add(this); }

        internal override float Duration => _duration;

        public Sequence Append(Tween t) => Insert(_duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Adopt(t);
            Place(new Item { at = atPosition, tween = t });
            _duration = Math.Max(_duration, atPosition + t.delay + t.Duration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            Place(new Item { at = _duration, callback = callback });
            return this;
        }

        void Place(Item item)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].at > item.at) i--;
            _items.Insert(i, item);
        }

        // A nested tween whose target is gone is dropped; if it was the only element, the whole sequence goes.
        internal override bool TargetGone()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                var item = _items[i];
                if (item.done || item.tween == null || !item.tween.TargetGone()) continue;
                if (_items.Count == 1) return true;
                _items.RemoveAt(i);
            }
            return false;
        }

        internal override bool Goto(float time)
        {
            float t = time - delay;
            if (t < 0f) return false;
            foreach (var item in _items.ToArray())
            {
                if (item.done || t < item.at) continue;
                if (item.callback != null)
                {
                    item.done = true;
                    DOTween.Fire(item.callback);
                }
                else if (item.tween.Goto(t - item.at))
                {
                    item.done = true;
                    DOTween.Fire(item.tween.onComplete);
                }
            }
            return t >= _duration - DOTween.Epsilon;
        }
    }

    public static class DOTween
    {
        internal const float Epsilon = 1e-4f;
        static readonly List<Tween> _tweens = new List<Tween>();
        static int _generation = -1;

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween t)
        {
            if (_generation != Engine.Generation)
            {
                _generation = Engine.Generation;
                _tweens.Clear();
                Engine.FrameUpdate += Update;
            }
            _tweens.Add(t);
        }

        // A tween placed in a sequence is run by that sequence only.
        internal static void Adopt(Tween t)
        {
            _tweens.Remove(t);
            t.nested = true;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in _tweens.ToArray())
                if (t.active && t.target == target) { t.Kill(complete); n++; }
            return n;
        }

        // As DOTween's safe mode does, an error in a callback is logged and the frame goes on.
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        static void Update()
        {
            int frame = Time.frameCount;
            foreach (var t in _tweens.ToArray())
            {
                if (!t.active || t.createdFrame >= frame) continue;
                if (t.TargetGone()) { t.active = false; continue; }
                t.position += Time.deltaTime;
                float end = t.delay + t.Duration;
                if (t.position >= end - Epsilon) t.position = end;
                if (t.Goto(t.position))
                {
                    t.active = false;
                    Fire(t.onComplete);
                }
            }
            _tweens.RemoveAll(t => !t.active);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        // Tweens play as soon as they are made, as with DOTween's default autoplay.
        public static T Play<T>(this T t) where T : Tween => t;
    }
}
