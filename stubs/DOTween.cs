// A working replacement for DOTween, which no registry serves: tweens of one number that advance by
// game time each frame, with the eases, Yoyo loops and step callbacks that src/ uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The curve of a leg; OutQuad is the default.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        Linear,
        InOutCubic,
        InOutQuart,
        InOutCirc
    }

    /// <summary>
    /// How a loop goes on: Yoyo goes back the other way each leg.
    /// </summary>
    public enum LoopType
    {
        Yoyo
    }

    /// <summary>
    /// Moves one number from its start to its end, a leg of duration seconds at a time.
    /// </summary>
    public class Tween(GameObject target, float from, float to, float duration, Action<float> set)
    {
        private Ease ease;
        private int loops = 1;
        private int legs;
        private double elapsed;
        private Action stepComplete;

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        public Tween OnStepComplete(Action action)
        {
            stepComplete = action;
            return this;
        }

        /// <summary>False once the tween is over or its object is destroyed.</summary>
        internal bool Advance(float deltaTime)
        {
            if (target != null && !target)
            {
                return false;
            }
            elapsed += deltaTime;
            while (elapsed >= duration)
            {
                elapsed -= duration;
                Apply(1);
                legs++;
                stepComplete?.Invoke();
                if (legs == loops)
                {
                    return false;
                }
            }
            Apply(elapsed / duration);
            return true;
        }

        private void Apply(double t)
        {
            t = legs % 2 == 0 ? t : 1 - t;
            double f = ease switch
            {
                Ease.Linear => t,
                Ease.InOutCubic => t < 0.5 ? 4 * t * t * t : 1 - Math.Pow(2 - 2 * t, 3) / 2,
                Ease.InOutQuart => t < 0.5 ? 8 * Math.Pow(t, 4) : 1 - Math.Pow(2 - 2 * t, 4) / 2,
                Ease.InOutCirc => t < 0.5 ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2 : (1 + Math.Sqrt(1 - Math.Pow(2 - 2 * t, 2))) / 2,
                _ => t * (2 - t)
            };
            set((float)(from + (to - from) * f));
        }
    }

    /// <summary>
    /// Makes the tweens that src/ asks for and advances them each frame.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.libraries += () => tweens.Where(tween => !tween.Advance(Time.deltaTime)).ToList().ForEach(tween => tweens.Remove(tween));
        }

        public static Tween ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return Add(new Tween(null, getter().a, endValue, duration, alpha =>
            {
                var color = getter();
                color.a = alpha;
                setter(color);
            }));
        }

        public static Tween DOMoveX(this Transform transform, float endValue, float duration) => Add(new Tween(transform.gameObject, transform.position.x, endValue, duration, x => transform.position = new Vector3(x, transform.position.y, transform.position.z)));

        public static Tween DOMoveY(this Transform transform, float endValue, float duration) => Add(new Tween(transform.gameObject, transform.position.y, endValue, duration, y => transform.position = new Vector3(transform.position.x, y, transform.position.z)));

        private static Tween Add(Tween tween)
        {
            tweens.Add(tween);
            return tween;
        }
    }
}
