// Stand-in for UniRx.Triggers, which is not available here: hidden trigger components relaying engine messages and UI events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        internal static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var t = gameObject.GetComponent<T>();
            if (t == null) t = gameObject.AddComponent<T>();
            return t;
        }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null) return Observable.Create<Unit>(o => { o.OnCompleted(); return null; });
            return GetOrAdd<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        /// <summary>
        /// UniRx returns an empty sequence when the component or its GameObject is null, but these
        /// four pointer methods read component.gameObject without a check, so a null or destroyed
        /// component throws here instead.
        /// </summary>
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this Component component)
        {
            return GetOrAdd<ObservablePointerClickTrigger>(component.gameObject).AsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            return GetOrAdd<ObservablePointerDownTrigger>(component.gameObject).AsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component)
        {
            return GetOrAdd<ObservablePointerUpTrigger>(component.gameObject).AsObservable();
        }

        public static IObservable<PointerEventData> OnPointerExitAsObservable(this Component component)
        {
            return GetOrAdd<ObservablePointerExitTrigger>(component.gameObject).AsObservable();
        }
    }

    // Runs the AddTo disposables and signals TakeUntilDestroy when its GameObject is destroyed.
    public sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        bool destroyed, awoken, monitored;
        List<IDisposable> disposables;
        Subject<Unit> onDestroy;

        internal static ObservableDestroyTrigger Of(GameObject gameObject)
        {
            var trigger = ObservableTriggerExtensions.GetOrAdd<ObservableDestroyTrigger>(gameObject);
            // A trigger on an inactive GameObject is never awoken, so gets no OnDestroy: the dispatcher watches it instead.
            if (!trigger.awoken && !trigger.monitored)
            {
                trigger.monitored = true;
                MainThreadDispatcher.EveryFrame(() =>
                {
                    if (trigger.awoken) return false;
                    if (gameObject != null) return true;
                    trigger.OnDestroy();
                    return false;
                });
            }
            return trigger;
        }

        void Awake()
        {
            awoken = true;
        }

        internal void AddDisposable(IDisposable disposable)
        {
            if (destroyed) { disposable.Dispose(); return; }
            (disposables ?? (disposables = new List<IDisposable>())).Add(disposable);
        }

        internal IObservable<Unit> OnDestroyAsObservable()
        {
            if (destroyed) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        void OnDestroy()
        {
            if (destroyed) return;
            destroyed = true;
            if (onDestroy != null) { onDestroy.OnNext(Unit.Default); onDestroy.OnCompleted(); }
            if (disposables == null) return;
            var copy = disposables.ToArray();
            disposables = null;
            foreach (var d in copy) d.Dispose();
        }
    }

    public sealed class ObservableUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> update;

        internal IObservable<Unit> UpdateAsObservable()
        {
            return update ?? (update = new Subject<Unit>());
        }

        void Update()
        {
            if (update != null) update.OnNext(Unit.Default);
        }

        void OnDestroy()
        {
            if (update != null) update.OnCompleted();
        }
    }

    public abstract class ObservablePointerTriggerBase : MonoBehaviour
    {
        Subject<PointerEventData> subject;

        internal IObservable<PointerEventData> AsObservable()
        {
            return subject ?? (subject = new Subject<PointerEventData>());
        }

        protected void Raise(PointerEventData eventData)
        {
            if (subject != null) subject.OnNext(eventData);
        }

        protected void OnDestroy()
        {
            if (subject != null) subject.OnCompleted();
        }
    }

    public sealed class ObservablePointerClickTrigger : ObservablePointerTriggerBase, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) { Raise(eventData); }
    }

    public sealed class ObservablePointerDownTrigger : ObservablePointerTriggerBase, IPointerDownHandler
    {
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { Raise(eventData); }
    }

    public sealed class ObservablePointerUpTrigger : ObservablePointerTriggerBase, IPointerUpHandler
    {
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { Raise(eventData); }
    }

    public sealed class ObservablePointerExitTrigger : ObservablePointerTriggerBase, IPointerExitHandler
    {
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) { Raise(eventData); }
    }

    // Added by the game with AddComponent; relays drag and scroll events.
    public class ObservableEventTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        /// <summary>
        /// Only these four subjects exist here, whereas UniRx's ObservableEventTrigger also relays
        /// clicks, pointer enter and exit, drop, select, submit and the other EventSystems
        /// messages.
        /// </summary>
        Subject<PointerEventData> beginDrag, drag, endDrag, scroll;

        static IObservable<PointerEventData> Get(ref Subject<PointerEventData> s)
        {
            return s ?? (s = new Subject<PointerEventData>());
        }

        static void Raise(Subject<PointerEventData> s, PointerEventData e)
        {
            if (s != null) s.OnNext(e);
        }

        public IObservable<PointerEventData> OnBeginDragAsObservable() { return Get(ref beginDrag); }
        public IObservable<PointerEventData> OnDragAsObservable() { return Get(ref drag); }
        public IObservable<PointerEventData> OnEndDragAsObservable() { return Get(ref endDrag); }
        public IObservable<PointerEventData> OnScrollAsObservable() { return Get(ref scroll); }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) { Raise(beginDrag, eventData); }
        void IDragHandler.OnDrag(PointerEventData eventData) { Raise(drag, eventData); }
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) { Raise(endDrag, eventData); }
        void IScrollHandler.OnScroll(PointerEventData eventData) { Raise(scroll, eventData); }

        void OnDestroy()
        {
            foreach (var s in new[] { beginDrag, drag, endDrag, scroll })
                if (s != null) s.OnCompleted();
        }
    }

    public class ObservableDropTrigger : MonoBehaviour, IDropHandler
    {
        Subject<PointerEventData> drop;

        public IObservable<PointerEventData> OnDropAsObservable()
        {
            return drop ?? (drop = new Subject<PointerEventData>());
        }

        void IDropHandler.OnDrop(PointerEventData eventData)
        {
            if (drop != null) drop.OnNext(eventData);
        }

        void OnDestroy()
        {
            if (drop != null) drop.OnCompleted();
        }
    }
}
