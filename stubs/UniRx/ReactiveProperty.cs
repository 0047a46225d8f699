// Stand-in for UniRx's ReactiveProperty<T>: a value that tells its subscribers when it changes.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
        T _value;
        bool _disposed;

        public ReactiveProperty() { }

        // A change is stored even after Dispose, but only sent while the property is live.
        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                if (_disposed) return;
                foreach (var o in _observers.ToArray()) o.OnNext(value);
            }
        }

        // A new subscriber gets the current value first.
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed)
            {
                observer.OnCompleted();
                return new Subscription();
            }
            _observers.Add(observer);
            observer.OnNext(_value);
            return new Subscription(() => _observers.Remove(observer));
        }

        // Completes every subscriber.
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            var observers = _observers.ToArray();
            _observers.Clear();
            foreach (var o in observers) o.OnCompleted();
        }
    }
}
