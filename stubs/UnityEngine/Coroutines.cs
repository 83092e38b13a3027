// Stand-in for Unity's coroutine yield instructions, which are not available here: EngineHost's scheduler
// interprets these values (see Engine.SetWait).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting { get { if (until < 0) until = Time.realtimeSinceStartup + waitTime; return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitKind, waitFrame;
        internal float waitTime;
        internal object wait;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is fixed at true in this base class, so progress is always 1 and yielding it
        /// never waits, whereas Unity reports the real state of the running operation.
        /// </summary>
        public virtual bool isDone => true;
        public virtual float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else Engine.StartCoroutine(CoroutineHost.Instance, WaitThen(value)); }
            // Removing a handler does nothing in this stub, unlike Unity, where it unsubscribes
            // the handler.
            remove { }
        }
        IEnumerator WaitThen(Action<AsyncOperation> a) { while (!isDone) yield return null; a(this); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset => result;
    }

    internal sealed class CoroutineHost : MonoBehaviour
    {
        static CoroutineHost instance;
        internal static CoroutineHost Instance
        {
            get
            {
                if (instance == null) { var g = new GameObject("CoroutineHost", true, false); instance = (CoroutineHost)Engine.CreateComponent(g, typeof(CoroutineHost)); }
                return instance;
            }
        }
    }
}
