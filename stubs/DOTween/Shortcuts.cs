// Stand-in for DOTween (DG.Tweening): the shortcut methods the game calls on engine objects; a small working replacement, not the real library.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform tr, Vector3 endValue, float duration)
        {
            return To(tr, duration, () => tr.position, v => tr.position = v, endValue, Mix);
        }

        public static Tween DOMoveX(this Transform tr, float endValue, float duration)
        {
            return To(tr, duration, () => tr.position.x, v => { var p = tr.position; p.x = v; tr.position = p; }, endValue, Mix);
        }

        public static Tween DOMoveY(this Transform tr, float endValue, float duration)
        {
            return To(tr, duration, () => tr.position.y, v => { var p = tr.position; p.y = v; tr.position = p; }, endValue, Mix);
        }

        public static Tween DOLocalMoveY(this Transform tr, float endValue, float duration)
        {
            return To(tr, duration, () => tr.localPosition.y, v => { var p = tr.localPosition; p.y = v; tr.localPosition = p; }, endValue, Mix);
        }

        public static Tween DOScale(this Transform tr, Vector3 endValue, float duration)
        {
            return To(tr, duration, () => tr.localScale, v => tr.localScale = v, endValue, Mix);
        }

        /// <summary>Euler angles are interpolated as plain numbers.</summary>
        public static Tween DOLocalRotate(this Transform tr, Vector3 endValue, float duration)
        {
            return To(tr, duration, () => tr.localEulerAngles, v => tr.localEulerAngles = v, endValue, Mix);
        }

        /// <summary>
        /// Swings the scale around its start by the punch, vibrato times, dying out linearly, and
        /// ends exactly on the start scale. The swings past the start are scaled by elasticity.
        /// </summary>
        public static Tween DOPunchScale(this Transform tr, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tween(tr, duration, tw =>
            {
                var start = tr.localScale;
                return t =>
                {
                    var k = (float)Math.Sin(2 * Math.PI * Math.Max(1, vibrato) * t) * (1f - t);
                    tr.localScale = Mix(start, punch, k < 0f ? k * elasticity : k);
                };
            });
        }

        public static Tween DOColor(this Graphic g, Color endValue, float duration)
        {
            return To(g, duration, () => g.color, v => g.color = v, endValue, Mix);
        }

        public static Tween DOFade(this Graphic g, float endValue, float duration)
        {
            return To(g, duration, () => g.color.a, v => { var c = g.color; c.a = v; g.color = c; }, endValue, Mix);
        }

        public static Tween DOFade(this CanvasGroup group, float endValue, float duration)
        {
            return To(group, duration, () => group.alpha, v => group.alpha = v, endValue, Mix);
        }

        public static Tween DOFade(this AudioSource source, float endValue, float duration)
        {
            return To(source, duration, () => source.volume, v => source.volume = v, endValue, Mix);
        }

        /// <summary>
        /// A tween from the value it finds when it starts to endValue (plus the start with
        /// SetRelative; the other way round with From). mix(a, b, k) is a + b * k.
        /// </summary>
        static Tween To<T>(UnityEngine.Object target, float duration, Func<T> get, Action<T> set, T endValue, Func<T, T, float, T> mix)
        {
            return new Tween(target, duration, tw =>
            {
                T from = get(), to = tw.Relative ? mix(from, endValue, 1f) : endValue;
                if (tw.IsFrom) { var x = from; from = to; to = x; }
                var change = mix(to, from, -1f);
                return t => set(t >= 1f ? to : mix(from, change, t));
            });
        }

        static float Mix(float a, float b, float k) { return a + b * k; }

        static Vector3 Mix(Vector3 a, Vector3 b, float k) { return new Vector3(a.x + b.x * k, a.y + b.y * k, a.z + b.z * k); }

        static Color Mix(Color a, Color b, float k) { return new Color(a.r + b.r * k, a.g + b.g * k, a.b + b.b * k, a.a + b.a * k); }
    }
}
