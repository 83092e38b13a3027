// Stand-in for DOTween (DG.Tweening), which is not available here: tweens interpolate over the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these six eases exist in this stub. DOTween's Ease also has Unset and the Sine, Expo,
    /// Back, Elastic and Bounce families, among others.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutQuad, OutCubic, OutCirc, InOutCirc }

    /// <summary>
    /// DOTween also has LoopType.Yoyo, which this stub lacks, so Restart and Incremental are the
    /// only loop kinds rendered here.
    /// </summary>
    public enum LoopType { Restart, Incremental }

    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd. This stub has only Fast and
    /// FastBeyond360.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onStart, onPlay, onUpdate, onComplete;
        internal bool playing = true, complete, killed, sequenced, started, startupDone;
        internal float delayElapsed, position;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal virtual void Startup() { }

        internal virtual void Rewind()
        {
            complete = false;
            position = 0;
            if (startupDone) Render(0, 0);
        }
        internal abstract void Render(float loopPosition, int loopIndex);

        internal void Update(float dt)
        {
            if (killed || !playing) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            Goto(position + dt);
        }

        // As DOTween's safe mode: a tween whose getter, setter or callback throws is killed (a sequence goes on without
        // it) and the error logged as a warning.
        internal void Goto(float pos)
        {
            try { Step(pos); }
            catch (Exception e) { Debug.LogWarning("DOTween safe mode killed a tween: " + e); KillTween(); }
        }

        void Step(float pos)
        {
            if (!started)
            {
                started = true;
                if (!startupDone) { startupDone = true; Startup(); }
                onStart?.Invoke();
                onPlay?.Invoke();
            }
            float full = FullDuration;
            if (pos > full) pos = full;
            if (pos < 0) pos = 0;
            position = pos;
            int loopIndex;
            float loopPosition;
            if (duration <= 0 || pos >= full)
            {
                loopIndex = loops < 0 ? 0 : loops - 1;
                loopPosition = duration;
            }
            else
            {
                loopIndex = (int)(pos / duration);
                loopPosition = pos - loopIndex * duration;
            }
            Render(loopPosition, loopIndex);
            onUpdate?.Invoke();
            if ((pos >= full || duration <= 0 && loops >= 0) && !complete)
            {
                complete = true;
                playing = false;
                onComplete?.Invoke();
                if (!sequenced) killed = true;
            }
        }

        internal void KillTween(bool complete = false)
        {
            if (killed) return;
            if (complete && loops >= 0 && !this.complete) Goto(FullDuration);
            killed = true;
            playing = false;
        }

        public bool IsPlaying() => !killed && playing;

        public bool IsComplete() => complete;

        /// <summary>
        /// DOTween's WaitForCompletion is an extension method that returns a YieldInstruction from
        /// a started coroutine. This stub's is an instance method that returns a
        /// CustomYieldInstruction, which stops waiting once the tween is complete or killed.
        /// </summary>
        public CustomYieldInstruction WaitForCompletion() => new WaitForTweenCompletion(this);

        sealed class WaitForTweenCompletion : CustomYieldInstruction
        {
            readonly Tween tween;
            public WaitForTweenCompletion(Tween tween) { this.tween = tween; }
            public override bool keepWaiting => !tween.killed && !tween.complete;
        }
    }

    public class Tweener : Tween
    {
        readonly Func<bool, Action<float, int>> setup;
        Action<float, int> render;
        bool isFrom;

        internal Tweener(object target, float duration, Func<bool, Action<float, int>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            ease = Ease.OutQuad;
            TweenManager.Add(this);
        }

        internal override void Startup() { render = setup(isFrom); }

        internal void StartFrom()
        {
            isFrom = true;
            startupDone = true;
            Startup();
            Render(0, 0);
        }

        internal override void Render(float loopPosition, int loopIndex)
        {
            float t = duration > 0 ? Eases.Evaluate(ease, loopPosition / duration) : 1f;
            render(t, loopType == LoopType.Incremental ? loopIndex : 0);
        }

        internal static Tweener Create<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            return new Tweener(target, duration, isFrom =>
            {
                T a = getter(), b = endValue;
                if (isFrom) { var swap = a; a = b; b = swap; }
                return (t, loop) => setter(lerp(a, b, t + loop));
            });
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        internal static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float offset)> items = new List<(Tween, float)>();
        float lastInsertTime;
        int lastLoop;

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        Sequence Insert(float at, Tween t)
        {
            t.sequenced = true;
            if (t.loops < 0) t.loops = 1;
            float offset = at + t.delay;
            t.delay = 0;
            items.Add((t, offset));
            lastInsertTime = at;
            duration = Math.Max(duration, offset + t.FullDuration);
            return this;
        }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Join(Tween t) => Insert(lastInsertTime, t);

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            var call = new CallbackTween { onComplete = callback };
            return Insert(duration, call);
        }

        internal override void Render(float loopPosition, int loopIndex)
        {
            if (loopIndex != lastLoop)
            {
                lastLoop = loopIndex;
                RenderItems(duration);
                RewindItems();
            }
            RenderItems(loopPosition);
        }

        internal override void Rewind()
        {
            complete = false;
            position = 0;
            lastLoop = 0;
            RewindItems();
        }

        void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--) items[i].tween.Rewind();
        }

        void RenderItems(float at)
        {
            foreach (var (t, offset) in items)
            {
                if (t.complete || t.killed || at < offset) continue;
                t.Goto(at - offset);
            }
        }

        sealed class CallbackTween : Tween
        {
            internal override void Render(float loopPosition, int loopIndex) { }
        }
    }

    static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(1f - t * t);
                case Ease.InOutCirc:
                    t *= 2f;
                    if (t < 1f) return -0.5f * ((float)Math.Sqrt(1f - t * t) - 1f);
                    t -= 2f;
                    return 0.5f * ((float)Math.Sqrt(1f - t * t) + 1f);
                default: return t;
            }
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenUpdater updater;

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
            }
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.sequenced) continue;
                if (t.target is UnityEngine.Object o && o == null) t.KillTween();
                else t.Update(dt);
            }
            tweens.RemoveAll(t => t.killed || t.sequenced);
        }

        internal static int KillByTarget(object target, bool complete)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.sequenced || t.killed || !ReferenceEquals(t.target, target)) continue;
                t.KillTween(complete);
                count++;
            }
            return count;
        }
    }

    sealed class DOTweenUpdater : MonoBehaviour
    {
        /// <summary>
        /// In this stub, every tween advances only in Update, by Time.deltaTime. DOTween can also
        /// run tweens in LateUpdate, in FixedUpdate or on unscaled time, and it applies its own
        /// global timeScale; none of these exists here.
        /// </summary>
        void Update() { TweenManager.Update(Time.deltaTime); }
    }
}
