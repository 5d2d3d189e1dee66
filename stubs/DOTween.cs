// Stand-in for DOTween (DG.Tweening): tweens that move their target over game time, stepped by the
// engine stand-in's frame loop, with loops, eases, delays, From and their callbacks. Angles tween
// as plain numbers, whatever the RotateMode.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only four of DOTween's eases exist in this stub.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutQuad, InCirc }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        internal readonly Component target;
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly float duration;
        private Vector3 from, to;
        private float delay, elapsed;
        private int loops = 1, loop;
        private LoopType loopType;
        /// <summary>
        /// An unset ease is Linear here, while DOTween's default ease is OutQuad.
        /// </summary>
        private Ease ease;
        private bool started;
        private Action onStepComplete, onComplete;

        internal Tween(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            to = endValue;
            this.duration = duration;
            active.Add(this);
        }

        /// <summary>-1 loops for ever.</summary>
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tween OnStepComplete(Action action)
        {
            onStepComplete = action;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>The target jumps to the given value and tweens back to where it was.</summary>
        public Tween From()
        {
            from = to;
            to = getter();
            started = true;
            setter(from);
            return this;
        }

        internal static void UpdateAll(float deltaTime)
        {
            foreach (var tween in active.ToArray())
                if (active.Contains(tween)) tween.Update(deltaTime);
        }

        private void Update(float deltaTime)
        {
            if (!target)
            {
                active.Remove(this);
                return;
            }
            if ((delay -= deltaTime) > 0) return;
            elapsed -= delay;
            delay = 0;
            if (!started)
            {
                started = true;
                from = getter();
            }
            while (elapsed >= duration)
            {
                elapsed -= duration;
                Apply(1);
                loop++;
                Run(onStepComplete);
                if (loops >= 0 && loop >= loops)
                {
                    active.Remove(this);
                    Run(onComplete);
                }
                if (!active.Contains(this)) return;
            }
            Apply(elapsed / duration);
        }

        /// <summary>Safe mode: an error in a callback is a warning, and the tween and the frame go on.</summary>
        private static void Run(Action callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Console.WriteLine("warning: tween callback: " + e.GetType() + ": " + e.Message); }
        }

        private void Apply(float t)
        {
            float eased = ease switch
            {
                Ease.OutQuad => 1 - (1 - t) * (1 - t),
                Ease.InOutQuad => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
                Ease.InCirc => 1 - MathF.Sqrt(1 - t * t),
                _ => t,
            };
            if (loopType == LoopType.Yoyo && loop % 2 == 1) eased = 1 - eased;
            setter(from + (to - from) * eased);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tween(target, () => target.localEulerAngles, value => target.localEulerAngles = value, endValue, duration);

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tween(target, () => target.localPosition, value => target.localPosition = value, endValue, duration);

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new Tween(target, () => target.localPosition, value => target.localPosition = new Vector3(target.localPosition.x, value.y, target.localPosition.z), new Vector3(0, endValue), duration);

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tween(target, () => target.localScale, value => target.localScale = value, endValue, duration);

        public static Tween DOFade(this Image target, float endValue, float duration) =>
            new Tween(target, () => new Vector3(target.color.a, 0), value => target.color = new Color(target.color.r, target.color.g, target.color.b, value.x), new Vector3(endValue, 0), duration);

        public static void DOKill(this Component target) => Tween.active.RemoveAll(tween => tween.target == target);
    }

    /// <summary>A tween set up in the engine's editor; here it pops the object in from nothing.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public void DORestart()
        {
            transform.DOKill();
            transform.localScale = Vector3.one;
            transform.DOScale(Vector3.zero, 0.3f).From();
        }
    }
}
