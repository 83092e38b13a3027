// Stand-in for UnityEngine.Events and UnityEngine.EventSystems, which are not available here: events keep runtime
// listeners and persistent ones (a scene file's, copied by Instantiate) and invoke them when the code (or a host
// simulating a tap) calls Invoke; no input module drives them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        public void RemoveAllListeners() => Clear();
        internal abstract void Clear();
        public abstract int GetPersistentEventCount();
        internal abstract UnityEventBase CloneWith(Func<object, object> remap);
    }
    [Serializable]
    public abstract class UnityEventOf<TAction> : UnityEventBase where TAction : Delegate
    {
        [NonSerialized] protected List<TAction> calls = new List<TAction>();
        // Listeners as a scene file holds them (target and method); Instantiate copies them, the targets remapped to the clones.
        [NonSerialized] List<(object Target, System.Reflection.MethodInfo Method)> persistent = new List<(object, System.Reflection.MethodInfo)>();
        public void AddListener(TAction call) => (calls ??= new List<TAction>()).Add(call);
        public void RemoveListener(TAction call) => calls?.Remove(call);
        // Host API (the scene builder's part): a listener saved with the scene, as the editor's UnityEventTools adds one.
        public void AddPersistentListener(TAction call) => (persistent ??= new List<(object, System.Reflection.MethodInfo)>()).Add((call.Target, call.Method));
        internal override void Clear() => calls?.Clear();
        public override int GetPersistentEventCount() => persistent?.Count ?? 0;
        internal override UnityEventBase CloneWith(Func<object, object> remap)
        {
            var copy = (UnityEventOf<TAction>)Activator.CreateInstance(GetType(), true);
            if (persistent != null) foreach (var p in persistent) copy.AddPersistentListener((TAction)Delegate.CreateDelegate(typeof(TAction), remap(p.Target), p.Method));
            return copy;
        }
        protected TAction[] Snapshot()
        {
            var all = new List<TAction>();
            if (persistent != null) foreach (var p in persistent) all.Add((TAction)Delegate.CreateDelegate(typeof(TAction), p.Target, p.Method));
            if (calls != null) all.AddRange(calls);
            return all.ToArray();
        }
    }
    [Serializable] public class UnityEvent : UnityEventOf<UnityAction> { public void Invoke() { foreach (var c in Snapshot()) c(); } }
    [Serializable] public class UnityEvent<T0> : UnityEventOf<UnityAction<T0>> { public void Invoke(T0 a) { foreach (var c in Snapshot()) c(a); } }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventOf<UnityAction<T0, T1>> { public void Invoke(T0 a, T1 b) { foreach (var c in Snapshot()) c(a, b); } }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventOf<UnityAction<T0, T1, T2>> { public void Invoke(T0 a, T1 b, T2 c) { foreach (var x in Snapshot()) x(a, b, c); } }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }

    public class BaseEventData
    {
        /// <summary>
        /// currentInputModule is always null here, where Unity gives the event system's current
        /// input module.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { currentInputModule = null; }
        public object currentInputModule { get; }
        public GameObject selectedObject { get; set; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }
    public struct RaycastResult { public GameObject gameObject; public float distance; public Vector2 screenPosition; public bool isValid => gameObject != null; }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject rawPointerPress { get; set; }
        public Camera pressEventCamera { get; set; }
        public Camera enterEventCamera { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        /// <summary>
        /// When no enabled EventSystem exists, this creates one once and keeps it, where Unity
        /// returns null; the setter ignores its value, unlike Unity's, which sets the current one.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                foreach (var e in FindObjectsOfType<EventSystem>()) if (e.enabled) return e;
                return fallback ??= (EventSystem)Engine.CreateComponent(new GameObject("EventSystem", true, false), typeof(EventSystem));
            }
            set { }
        }
        public int pixelDragThreshold = 10;
        public bool sendNavigationEvents = true;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject g) => currentSelectedGameObject = g;
        /// <summary>
        /// Pointer checks always give false and RaycastAll leaves results empty, unlike Unity,
        /// which queries its raycasters.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> results) => results.Clear();
    }
    public class StandaloneInputModule : UIBehaviour { }
    public class BaseRaycaster : UIBehaviour { }
    public class PhysicsRaycaster : BaseRaycaster { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag((PointerEventData)d);
        public static EventFunction<IDropHandler> dropHandler => (h, d) => h.OnDrop((PointerEventData)d);
        public static EventFunction<IScrollHandler> scrollHandler => (h, d) => h.OnScroll((PointerEventData)d);
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var hs = target.GetComponents<T>();
            foreach (var h in hs) if (!(h is Behaviour b) || b.isActiveAndEnabled) functor(h, eventData);
            return hs.Length > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent) if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent) if (t.GetComponent<T>() != null) return t.gameObject;
            return null;
        }
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => go != null && go.GetComponent<T>() != null;
    }
}
