// Stand-in for DOTween's shortcut extensions (DO... on Transform, RectTransform, Rigidbody, Camera, AudioSource, Graphic, SpriteRenderer).
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.position, v => target.position = v, 1, endValue, duration);

        /// <summary>
        /// Sets the transform's position directly, where DOTween's Rigidbody shortcut moves the
        /// body through Rigidbody.MovePosition.
        /// </summary>
        public static Tweener DOMoveY(this Rigidbody target, float endValue, float duration) =>
            Axis(target, () => target.transform.position, v => target.transform.position = v, 1, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 2, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.localScale, v => target.localScale = v, 2, endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);

        // Offsets in random directions, each the reverse of the last turned at random (more with `randomness`); ends at the start scale.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[n + 1];
            Vector3 dir = RandomDirection();
            for (int i = 1; i < n; i++)
            {
                offsets[i] = dir * (strength * (fadeOut ? 1f - (i - 1f) / (n - 1) : 1f));
                dir = (RandomDirection() * (randomness / 90f) - dir).normalized;
            }
            Vector3 s = default;
            return DOTween.Add(new Tweener
            {
                target = target,
                duration = duration,
                ease = Ease.Linear,
                start = () => s = target.localScale,
                update = p =>
                {
                    int i = Math.Min((int)(p * n), n - 1);
                    target.localScale = s + offsets[i] + (offsets[i + 1] - offsets[i]) * (p * n - i);
                },
                finish = () => target.localScale = s
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            To(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            To(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            To(target, () => target.volume, v => target.volume = v, endValue, duration);

        public static Tweener DOPitch(this AudioSource target, float endValue, float duration) =>
            To(target, () => target.pitch, v => target.pitch = v, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            To(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            To(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            To(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        static Tweener To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T s = default;
            return DOTween.Add(new Tweener
            {
                target = target,
                duration = duration,
                start = () => s = get(),
                update = p => set(lerp(s, end, p)),
                finish = () => set(end)
            });
        }

        static Tweener To(Object target, Func<float> get, Action<float> set, float end, float duration) =>
            To(target, get, set, end, duration, (a, b, p) => a + (b - a) * p);

        static Tweener To(Object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration) =>
            To(target, get, set, end, duration, (a, b, p) => a + (b - a) * p);

        static Tweener To(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            To(target, get, set, end, duration, (a, b, p) => a + (b - a) * p);

        static Tweener To(Object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
            To(target, get, set, end, duration, (a, b, p) => new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p));

        // One axis (0 x, 1 y, 2 z) of a vector; the other axes stay free for others to change.
        static Tweener Axis(Object target, Func<Vector3> get, Action<Vector3> set, int axis, float end, float duration) =>
            To(target, () => get()[axis], x =>
            {
                Vector3 v = get();
                v[axis] = x;
                set(v);
            }, end, duration);

        // Euler angles the shortest way on each axis (DOTween's default rotate mode).
        static Tweener Rotate(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            To(target, get, set, end, duration, (a, b, p) => a + new Vector3(Wrap(b.x - a.x), Wrap(b.y - a.y), Wrap(b.z - a.z)) * p);

        static float Wrap(float a) => (a % 360f + 540f) % 360f - 180f;

        static Color Alpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        static Vector3 RandomDirection() =>
            new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
    }
}
