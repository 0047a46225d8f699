// Stand-in for DOTween's shortcut tweens on Transform and Image (DG.Tweening).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => new Tweener(target, duration, () =>
            {
                var from = target.position;
                return p => target.position = Snap(Lerp(from, endValue, p), snapping);
            });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => new Tweener(target, duration, () =>
            {
                var from = target.localPosition;
                return p => target.localPosition = Snap(Lerp(from, endValue, p), snapping);
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => new Tweener(target, duration, () =>
            {
                float from = target.localPosition.y;
                return p =>
                {
                    var v = target.localPosition;
                    v.y = Lerp(from, endValue, p);
                    target.localPosition = Snap(v, snapping);
                };
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return p => target.localScale = Lerp(from, endValue, p);
            });

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => new Tweener(target, duration, () =>
            {
                float from = target.localScale.y;
                return p =>
                {
                    var v = target.localScale;
                    v.y = Lerp(from, endValue, p);
                    target.localScale = v;
                };
            });

        // Takes the shortest way round on each axis, as DOTween's default rotate mode does.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () =>
            {
                var from = target.eulerAngles;
                // DOTween's DORotate also takes a RotateMode argument (such as FastBeyond360 or
                // WorldAxisAdd); this stub has none, so every rotation turns the short way as Fast
                // mode does.
                var delta = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
                return p => target.eulerAngles = p >= 1f ? endValue : from + delta * p;
            });

        // Moves from the current position through the waypoints at an even speed.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            // pathMode is never read here: in DOTween it sets how the target turns to face along
            // the path when a look-at is set, while this stub only moves the position and never
            // turns it.
            var waypoints = (Vector3[])path.Clone();
            return new Tweener(target, duration, () =>
            {
                var pts = new List<Vector3> { target.position };
                pts.AddRange(waypoints);
                var samples = new List<Vector3> { pts[0] };
                for (int i = 0; i + 1 < pts.Count; i++)
                {
                    if (pathType == PathType.Linear) { samples.Add(pts[i + 1]); continue; }
                    var before = i > 0 ? pts[i - 1] : pts[0] * 2f - pts[1];
                    var after = i + 2 < pts.Count ? pts[i + 2] : pts[i + 1] * 2f - pts[i];
                    // Ten samples per segment is fixed here, whereas DOTween's DOPath takes this
                    // as a resolution argument whose default is 10.
                    for (int k = 1; k < 10; k++) samples.Add(CatmullRom(before, pts[i], pts[i + 1], after, k / 10f));
                    samples.Add(pts[i + 1]);
                }
                var lengths = new float[samples.Count];
                for (int i = 1; i < samples.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(samples[i - 1], samples[i]);
                return p =>
                {
                    if (p >= 1f) { target.position = samples[samples.Count - 1]; return; }
                    float d = p * lengths[lengths.Length - 1];
                    int j = 1;
                    while (j < lengths.Length - 1 && lengths[j] < d) j++;
                    float seg = lengths[j] - lengths[j - 1];
                    target.position = seg > 0f ? Lerp(samples[j - 1], samples[j], (d - lengths[j - 1]) / seg) : samples[j];
                };
            });
        }

        // Shakes the scale round its start value, dying away to it by the end.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return p =>
                {
                    float s = (float)Math.Sin(p * vibrato * Math.PI);
                    if (s < 0f) s *= elasticity;
                    target.localScale = p >= 1f ? from : from + punch * (s * (1f - p));
                };
            }).SetEase(Ease.Linear);

        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => new Tweener(target, duration, () =>
            {
                var from = target.color;
                return p => target.color = p >= 1f ? endValue : Color.Lerp(from, endValue, p);
            });

        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);

        static float Lerp(float a, float b, float p) => p >= 1f ? b : a + (b - a) * p;
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) => p >= 1f ? b : a + (b - a) * p;

        static Vector3 Snap(Vector3 v, bool snapping)
            => snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return (p1 * 2f + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 + (p1 * 3f - p0 - p2 * 3f + p3) * t3) * 0.5f;
        }
    }
}
