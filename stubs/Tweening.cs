// Stand-in for DOTween (DG.Tweening): tweens move a value linearly over game time, advanced by the frame
// loop; a duration of 0 sets the value at once. Eases other than Linear are taken as Linear.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum Ease
    {
        Linear
    }

    public class Tween
    {
        internal static readonly List<Tween> all = new List<Tween>();
        readonly Component target;
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        int loops = 1;
        LoopType loopType;

        internal Tween(Component target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            if (duration <= 0f)
            {
                apply(1f);
            }
            else
            {
                all.Add(this);
            }
        }

        // loops -1 repeats forever.
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tween SetEase(Ease ease) => this;

        internal static void Advance(float deltaTime)
        {
            foreach (Tween t in all.ToArray())
            {
                if (!t.target || !t.Step(deltaTime))
                {
                    all.Remove(t);
                }
            }
        }

        internal static void Kill(Component target) => all.RemoveAll(t => t.target == target);

        // Applies the position in the current loop; false once the last loop has ended.
        bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            int count = loops < 0 ? int.MaxValue : Math.Max(loops, 1);
            int cycle = (int)(elapsed / duration);
            float t = elapsed / duration - cycle;
            if (cycle >= count)
            {
                cycle = count - 1;
                t = 1f;
            }
            // Always linear: DOTween uses OutQuad when no ease is set, so midway values differ
            // from DOTween's.
            apply(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1f - t : t);
            return cycle < count - 1 || t < 1f;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localEulerAngles;
            return new Tween(target, duration, t => target.localEulerAngles = Vector3.Lerp(from, endValue, t));
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tween(target, duration, t => target.localScale = Vector3.Lerp(from, endValue, t));
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = target.color.a;
            return new Tween(target, duration, t => target.color.a = from + (endValue - from) * t);
        }

        public static void DOKill(this Component target) => Tween.Kill(target);
    }
}
