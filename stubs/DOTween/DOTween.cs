// Stand-in for DOTween (DG.Tweening): the Transform tweens the game's scripts call, advanced once a
// frame by the engine stand-in. Every ease runs linearly; a tween ends on its exact final value,
// then calls OnComplete; a killed tween calls nothing; a tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InOutExpo, InOutBounce, OutBack }

    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public class Tweener
    {
        internal Transform target;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool killed;

        public Tweener SetEase(Ease ease) => this;
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
        public void Kill(bool complete = false)
        {
            if (complete && !killed)
                apply(1f);
            killed = true;
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Transform target, float duration, Action<float> apply)
        {
            Tweener t = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Clear() { tweens.Clear(); }

        internal static void Step(float deltaTime)
        {
            foreach (Tweener t in tweens.ToList())
            {
                if (t.killed || t.target == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += deltaTime;
                bool done = t.elapsed >= t.duration - 1e-4f;
                t.apply(done ? 1f : t.elapsed / t.duration);
                if (done)
                {
                    tweens.Remove(t);
                    t.killed = true;
                    t.onComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Move(Transform t, Vector3 end, float duration)
        {
            Vector3 start = t.position;
            return DOTween.Add(t, duration, k => t.position = Vector3.Lerp(start, end, k));
        }

        /// <summary>
        /// DOTween's DOMoveX tweens only the x axis, but this stub also holds y and z at their
        /// values from the call for the whole tween.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Move(t, new Vector3(endValue, t.position.y, t.position.z), duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) => Move(t, new Vector3(t.position.x, endValue, t.position.z), duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 start = t.localScale;
            return DOTween.Add(t, duration, k => t.localScale = Vector3.Lerp(start, endValue, k));
        }
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, t.localScale.y, t.localScale.z), duration);

        /// <summary>Turns the Euler angles by the given amounts; no mode wraps them.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = t.eulerAngles;
            return DOTween.Add(t, duration, k => t.eulerAngles = Vector3.Lerp(start, endValue, k));
        }

        /// <summary>Random offsets that fade out, then the start value again.</summary>
        static Tweener Shake(Transform t, float duration, float strength, Func<Vector3> get, Action<Vector3> set)
        {
            Vector3 start = get();
            return DOTween.Add(t, duration, k => set(k >= 1f ? start : start + UnityEngine.Random.insideUnitSphere * (strength * (1f - k))));
        }
        /// <summary>
        /// vibrato and randomness are ignored here, whereas DOTween uses them to set how often and
        /// how widely the target shakes.
        /// </summary>
        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
            => Shake(t, duration, strength, () => t.localScale, v => t.localScale = v);
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f)
            => Shake(t, duration, strength, () => t.localPosition, v => t.localPosition = v);
    }
}
