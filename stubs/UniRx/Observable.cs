// Stand-in for UniRx's observables (namespace UniRx): timers and frame streams run on the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    // Every frame count runs on the one frame loop.
    public enum FrameCountType { Update }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> _subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { _subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => _subscribe(observer);
    }

    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> _next;
        readonly Action<Exception> _error;
        readonly Action _completed;
        public AnonymousObserver(Action<T> next, Action<Exception> error, Action completed) { _next = next; _error = error; _completed = completed; }
        public void OnNext(T value) => _next(value);
        public void OnError(Exception error) => _error(error);
        public void OnCompleted() => _completed();
    }

    // Runs its actions once, on the first Dispose.
    internal sealed class Subscription : IDisposable
    {
        Action _onDispose;
        public bool IsDisposed { get; private set; }
        public Subscription(Action onDispose = null) { _onDispose = onDispose; }

        public void Add(Action action)
        {
            if (IsDisposed) action();
            else _onDispose += action;
        }

        public void Add(IDisposable d) => Add(d.Dispose);

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            var a = _onDispose;
            _onDispose = null;
            a?.Invoke();
        }
    }

    // The frame loop: `Update` steps (UpdateAsObservable) run before the others, as Unity runs Update before coroutines.
    internal static class RxLoop
    {
        sealed class Step { public Func<bool> next; public bool dead; }

        static readonly List<Step> _update = new List<Step>(), _later = new List<Step>();
        static int _generation = -1;

        // `next` runs once a frame from the next frame on, until it returns false or the result is disposed.
        public static IDisposable Add(Func<bool> next, bool updatePhase = false)
        {
            if (_generation != Engine.Generation)
            {
                _generation = Engine.Generation;
                _update.Clear();
                _later.Clear();
                Engine.FrameUpdate += Run;
            }
            int frame = Time.frameCount;
            var step = new Step();
            step.next = () => Time.frameCount <= frame || next();
            (updatePhase ? _update : _later).Add(step);
            return new Subscription(() => step.dead = true);
        }

        static void Run()
        {
            Run(_update);
            Run(_later);
        }

        // As in Unity, an error thrown by a subscriber is logged and ends that stream only.
        static void Run(List<Step> steps)
        {
            foreach (var s in steps.ToArray())
            {
                if (s.dead) continue;
                try { if (!s.next()) s.dead = true; }
                catch (Exception e) { s.dead = true; Debug.LogException(e); }
            }
            steps.RemoveAll(s => s.dead);
        }
    }

    public static class Observable
    {
        const float Epsilon = 1e-4f;

        public static IObservable<long> Timer(TimeSpan dueTime)
            => new AnonymousObservable<long>(o =>
            {
                float start = Time.time, due = (float)dueTime.TotalSeconds;
                return RxLoop.Add(() =>
                {
                    if (Time.time - start < due - Epsilon) return true;
                    o.OnNext(0L);
                    o.OnCompleted();
                    return false;
                });
            });

        public static IObservable<long> TimerFrame(int frameCount, FrameCountType frameCountType = FrameCountType.Update)
            => new AnonymousObservable<long>(o =>
            {
                int start = Time.frameCount;
                return RxLoop.Add(() =>
                {
                    if (Time.frameCount - start < frameCount) return true;
                    o.OnNext(0L);
                    o.OnCompleted();
                    return false;
                });
            });

        public static IObservable<long> Interval(TimeSpan period)
            => new AnonymousObservable<long>(o =>
            {
                float start = Time.time, every = (float)period.TotalSeconds;
                long count = 0;
                return RxLoop.Add(() =>
                {
                    if (Time.time - start >= every * (count + 1) - Epsilon) o.OnNext(count++);
                    return true;
                });
            });

        public static IObservable<long> EveryUpdate()
            => new AnonymousObservable<long>(o =>
            {
                long count = 0;
                return RxLoop.Add(() => { o.OnNext(count++); return true; });
            });

        /// <summary>
        /// Unlike UniRx, which turns a throwing predicate into OnError, this lets the exception go
        /// back up to the source; on the frame loop it is logged and ends that step.
        /// </summary>
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
            => new AnonymousObservable<T>(o => source.Subscribe(new AnonymousObserver<T>(
                x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted)));

        /// <summary>
        /// As with Where, a throwing selector is not sent on as OnError, unlike UniRx.
        /// </summary>
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector)
            => new AnonymousObservable<R>(o => source.Subscribe(new AnonymousObserver<T>(
                x => o.OnNext(selector(x)), o.OnError, o.OnCompleted)));

        // Drops the source's values until `other` sends its first value.
        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
            => new AnonymousObservable<T>(o =>
            {
                var sub = new Subscription();
                bool open = false;
                var gate = new Subscription();
                gate.Add(other.Subscribe(new AnonymousObserver<TOther>(_ => { open = true; gate.Dispose(); }, o.OnError, () => { })));
                sub.Add(gate);
                sub.Add(source.Subscribe(new AnonymousObserver<T>(x => { if (open) o.OnNext(x); }, o.OnError, o.OnCompleted)));
                return sub;
            });

        // Passes the source's values until `other` sends a value, then completes.
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
            => new AnonymousObservable<T>(o =>
            {
                var sub = new Subscription();
                sub.Add(other.Subscribe(new AnonymousObserver<TOther>(_ =>
                {
                    if (sub.IsDisposed) return;
                    sub.Dispose();
                    o.OnCompleted();
                }, o.OnError, () => { })));
                sub.Add(source.Subscribe(new AnonymousObserver<T>(x => { if (!sub.IsDisposed) o.OnNext(x); }, o.OnError, o.OnCompleted)));
                return sub;
            });

        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
            => source.RepeatUntilDestroy(target == null ? null : target.gameObject);

        // Subscribes again each time the source completes, until the object is destroyed; then completes.
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, GameObject target)
            => new AnonymousObservable<T>(o =>
            {
                var sub = new Subscription();
                IDisposable current = null;
                Action finish = () =>
                {
                    if (sub.IsDisposed) return;
                    sub.Dispose();
                    o.OnCompleted();
                };
                Action subscribe = null;
                subscribe = () =>
                {
                    if (target == null) { finish(); return; }
                    current = source.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, () => { if (!sub.IsDisposed) subscribe(); }));
                };
                if (target != null)
                {
                    target.Destroyed += finish;
                    sub.Add(() => target.Destroyed -= finish);
                }
                sub.Add(() => current?.Dispose());
                subscribe();
                return sub;
            });

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
            => source.Subscribe(onNext, () => { });

        // The subscription detaches itself when the stream ends or its handler throws, as UniRx's does.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            var sub = new Subscription();
            var inner = source.Subscribe(new AnonymousObserver<T>(
                x =>
                {
                    if (sub.IsDisposed) return;
                    try { onNext(x); }
                    catch { sub.Dispose(); throw; }
                },
                e => { sub.Dispose(); throw e; },
                () => { if (sub.IsDisposed) return; sub.Dispose(); onCompleted(); }));
            sub.Add(inner);
            return sub;
        }
    }

    public static class DisposableExtensions
    {
        // Disposes `disposable` when the object is destroyed (at once if it already is).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            Action onDestroyed = disposable.Dispose;
            gameObject.Destroyed += onDestroyed;
            if (disposable is Subscription sub) sub.Add(() => gameObject.Destroyed -= onDestroyed);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
            => disposable.AddTo(gameObjectComponent == null ? null : gameObjectComponent.gameObject);
    }
}
