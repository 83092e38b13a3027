// Stand-in for UniRx (the .NET 3.5-era flavour), which is not available here: glue to the engine stand-in's objects, UI and frame loop.
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class DisposableExtensions
    {
        // Disposed when the GameObject is destroyed (at once if it already is).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            ObservableDestroyTrigger.Of(gameObject).AddDisposable(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return disposable.AddTo(component == null ? null : component.gameObject);
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Observable.Create<Unit>(o =>
            {
                UnityAction handler = () => o.OnNext(Unit.Default);
                button.onClick.AddListener(handler);
                return Disposable.Create(() => button.onClick.RemoveListener(handler));
            });
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
        {
            return source.Subscribe(x => text.text = x == null ? null : x.ToString());
        }
    }

    public static class ObserveExtensions
    {
        // Polled every frame by the dispatcher: the first value, then each change; completes when a Unity owner is destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            return Observable.Create<TProperty>(o =>
            {
                var unityObject = source as UnityEngine.Object;
                var isUnity = !ReferenceEquals(unityObject, null);
                var first = true;
                var prev = default(TProperty);
                var cmp = EqualityComparer<TProperty>.Default;
                return MainThreadDispatcher.EveryFrame(() =>
                {
                    if (isUnity ? unityObject == null : source == null)
                    {
                        o.OnCompleted();
                        return false;
                    }
                    TProperty current;
                    try { current = propertySelector(source); }
                    catch (Exception e) { o.OnError(e); return false; }
                    if (first || !cmp.Equals(current, prev))
                    {
                        first = false;
                        prev = current;
                        o.OnNext(current);
                    }
                    return true;
                });
            });
        }
    }

    public static partial class Observable
    {
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return Create<T>(o =>
            {
                if (target == null) { o.OnCompleted(); return Disposable.Empty; }
                return source.TakeUntil(ObservableDestroyTrigger.Of(target.gameObject).OnDestroyAsObservable()).Subscribe(o);
            });
        }

        // Resubscribes each time the source completes, until the GameObject is destroyed; a source that completes during its own
        // subscription (e.g. while the GameObject is being destroyed) is resubscribed on the next frame instead of looping.
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            return Create<T>(o =>
            {
                var serial = new SerialDisposable();
                bool subscribing = false, disposed = false;
                Action next = null;
                next = () =>
                {
                    if (disposed) return;
                    if (target == null) { o.OnCompleted(); return; }
                    if (subscribing) { MainThreadDispatcher.EveryFrame(() => { next(); return false; }); return; }
                    subscribing = true;
                    serial.Disposable = source.Subscribe(Obs<T>(o.OnNext, o.OnError, next));
                    subscribing = false;
                };
                next();
                return Disposable.Create(() => { disposed = true; serial.Dispose(); });
            });
        }
    }
}
