// Stand-in for DOTween (DG.Tweening), which is not available here: factories, settings and shortcut extensions.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Create(null, () => getter(), v => setter(v), endValue, duration, Tweener.Lerp);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Tweener.Create(null, () => getter(), v => setter(v), endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Tweener.Create(null, () => getter(), v => setter(v), endValue, duration, Tweener.Lerp);

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, isFrom =>
            {
                Color c = getter();
                float a = c.a, b = endValue;
                if (isFrom) { var swap = a; a = b; b = swap; }
                return (t, loop) => { c.a = Tweener.Lerp(a, b, t + loop); setter(c); };
            });
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// DOTween's overload also takes ignoreTimeScale, true by default; this one has no such
        /// argument.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
            => DOTween.Sequence().AppendInterval(delay).OnComplete(callback);
    }

    // As DOTween's: a null tween is ignored.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.KillTween(complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T From<T>(this T t) where T : Tweener { t.StartFrom(); return t; }

        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.playing && !t.complete && !t.killed)
            {
                t.playing = true;
                if (t.started) t.onPlay?.Invoke();
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => TweenManager.KillByTarget(target, complete);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, Tweener.Lerp);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => Tweener.Create(target, () => target.position.x, v => { var p = target.position; p.x = v; target.position = p; }, endValue, duration, Tweener.Lerp);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => Tweener.Create(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Tweener.Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
            => Tweener.Create(target, () => target.localPosition.x, v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, Tweener.Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => Tweener.Create(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, Tweener.Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration, Tweener.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);

        /// <summary>
        /// Only RotateMode.Fast gets special handling, turning each axis by its shortest signed
        /// angle; every other mode lerps the Euler angles straight to endValue, so DOTween's
        /// additive modes, which add endValue to the current rotation, are not honoured.
        /// </summary>
        static Tweener Rotate(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(target, duration, isFrom =>
            {
                Vector3 a = getter(), b = endValue;
                if (isFrom) { var swap = a; a = b; b = swap; }
                if (mode == RotateMode.Fast)
                    b = new Vector3(a.x + DeltaAngle(a.x, b.x), a.y + DeltaAngle(a.y, b.y), a.z + DeltaAngle(a.z, b.z));
                return (t, loop) => setter(Tweener.Lerp(a, b, t + loop));
            });
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>
        /// Returns a single Tweener, where DOTween returns a Sequence; each hop is a parabola on
        /// local Y that peaks at jumpPower halfway through, and a numJumps below 1 counts as 1.
        /// </summary>
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            return new Tweener(target, duration, isFrom =>
            {
                Vector3 a = target.localPosition, b = endValue;
                if (isFrom) { var swap = a; a = b; b = swap; }
                return (t, loop) =>
                {
                    float phase = t * Math.Max(1, numJumps);
                    phase -= (float)Math.Floor(phase);
                    if (t >= 1f) phase = 0f;
                    var p = Tweener.Lerp(a, b, t + loop);
                    p.y += jumpPower * 4f * phase * (1f - phase);
                    target.localPosition = p;
                };
            });
        }

        /// <summary>
        /// Here randomness only chooses between a random value in -1..1 on each axis (above 0) and
        /// alternating ±1 (0 or less); in DOTween it is an angle in degrees that limits how much
        /// each shake's direction may change.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return new Tweener(target, duration, isFrom =>
            {
                Vector3 origin = target.localPosition;
                int shakes = Math.Max(2, (int)(vibrato * duration));
                var random = new System.Random();
                var points = new Vector3[shakes + 1];
                for (int i = 1; i < shakes; i++)
                {
                    float fade = fadeOut ? 1f - (float)i / shakes : 1f;
                    float sign = i % 2 == 0 ? 1f : -1f;
                    Vector3 dir = randomness > 0f
                        ? new Vector3(Rand(random), Rand(random), Rand(random))
                        : new Vector3(sign, sign, sign);
                    points[i] = new Vector3(strength.x * dir.x * fade, strength.y * dir.y * fade, strength.z * dir.z * fade);
                }
                return (t, loop) =>
                {
                    float f = Math.Min(t, 1f) * shakes;
                    int i = Math.Min((int)f, shakes - 1);
                    var offset = Tweener.Lerp(points[i], points[i + 1], f - i);
                    var p = origin + offset;
                    if (snapping) p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
                    target.localPosition = p;
                };
            });
        }

        static float Rand(System.Random random) => (float)(random.NextDouble() * 2.0 - 1.0);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Create(target, () => target.alpha, v => target.alpha = v, endValue, duration, Tweener.Lerp);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => Tweener.Create(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, Tweener.Lerp);

        public static Tweener DOColor(this TMPro.TextMeshPro target, Color endValue, float duration)
            => Tweener.Create(target, () => target.color, v => target.color = v, endValue, duration, Tweener.Lerp);

        public static Tweener DOColor(this Material target, Color endValue, float duration)
            => Tweener.Create(target, () => target.color, v => target.color = v, endValue, duration, Tweener.Lerp);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => Tweener.Create(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, Tweener.Lerp);
    }
}
