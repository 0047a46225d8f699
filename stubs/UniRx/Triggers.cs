// Stand-in for UniRx.Triggers' UpdateAsObservable: a value each frame while the component's object is active.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        // Completes once the component is destroyed.
        public static IObservable<Unit> UpdateAsObservable(this Component component)
            => new AnonymousObservable<Unit>(o => RxLoop.Add(() =>
            {
                if (component == null)
                {
                    o.OnCompleted();
                    return false;
                }
                if (component.gameObject.activeInHierarchy) o.OnNext(Unit.Default);
                return true;
            }, updatePhase: true));
    }
}
