// Stand-in for DOTween's Tween, Tweener, Ease, TweenCallback and the tween settings (SetDelay, SetEase, SetId, OnComplete).
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only six eases, numbered from zero. In DOTween, Unset is 0 and Linear is 1, so cast or saved
    /// numbers do not match it.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutSine,
        InOutBack,
        InElastic,
        OutElastic
    }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal object id;
        internal float delay, duration;
        internal double elapsed;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal bool started, alive = true, playing = true;
        internal TweenCallback onComplete;
        internal Action start, finish;
        internal Action<float> update;

        internal bool Is(object targetOrId) => targetOrId != null && (ReferenceEquals(target, targetOrId) || Equals(id, targetOrId));

        internal void Step(float dt)
        {
            if (target == null)
            {
                DOTween.Remove(this); // its target was destroyed: stop silently
                return;
            }
            if (!playing || (elapsed += dt) < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                start(); // the start value is read when the delay ends
            }
            double t = duration > 0 ? (elapsed - delay) / duration : 1;
            if (t < 1)
            {
                update(Evaluate(ease, (float)t));
            }
            else
            {
                Kill(true);
            }
        }

        internal void Kill(bool complete)
        {
            DOTween.Remove(this);
            if (complete)
            {
                if (!started)
                {
                    start();
                }
                finish(); // the exact end value, then the callback
                onComplete?.Invoke();
            }
        }

        static float Evaluate(Ease e, float x)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c4 = 2 * MathF.PI / 3;
            float y = 2 * x - 2;
            return e switch
            {
                Ease.Linear => x,
                Ease.InOutSine => (1 - MathF.Cos(MathF.PI * x)) / 2,
                Ease.InOutBack => x < 0.5f ? 2 * x * x * ((c2 + 1) * 2 * x - c2) : (y * y * ((c2 + 1) * y + c2) + 2) / 2,
                Ease.InElastic => -MathF.Pow(2, 10 * x - 10) * MathF.Sin((10 * x - 10.75f) * c4),
                Ease.OutElastic => MathF.Pow(2, -10 * x) * MathF.Sin((10 * x - 0.75f) * c4) + 1,
                _ => 1 - (1 - x) * (1 - x)
            };
        }
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
