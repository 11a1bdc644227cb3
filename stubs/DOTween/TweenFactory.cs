// Stand-in for DOTween's tween creation and value plug-ins (Demigiant DOTween).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Makes playing tweens and the arithmetic the value plug-ins need.</summary>
    internal static class TweenFactory
    {
        internal static TweenerCore<T1, T2, TPlugOptions> Make<T1, T2, TPlugOptions>(object target, T2 endValue, float duration, Func<T2> readStart, Action<T2, T2, float> apply) where TPlugOptions : struct
        {
            var tweener = new TweenerCore<T1, T2, TPlugOptions>(target, endValue, duration, readStart, apply);
            DOTween.AddActive(tweener);
            return tweener;
        }

        internal static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }

        internal static float Snap(float value, bool snapping)
        {
            return snapping ? (float)Math.Round(value) : value;
        }

        /// <summary>A Vector2 tween; axis 0 = both, 1 = x only, 2 = y only.</summary>
        internal static TweenerCore<Vector2, Vector2, VectorOptions> Vector2Tween(object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration, int axis = 0, bool snapping = false)
        {
            return Make<Vector2, Vector2, VectorOptions>(target, endValue, duration, getter, (s, e, f) =>
            {
                Vector2 value = getter();
                if (axis != 2)
                {
                    value.x = Snap(Lerp(s.x, e.x, f), snapping);
                }
                if (axis != 1)
                {
                    value.y = Snap(Lerp(s.y, e.y, f), snapping);
                }
                setter(value);
            });
        }

        /// <summary>A Vector3 tween; axis 0 = all, 2 = y only.</summary>
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, int axis = 0)
        {
            return Make<Vector3, Vector3, VectorOptions>(target, endValue, duration, getter, (s, e, f) =>
            {
                Vector3 value = getter();
                // Any axis other than 0, 1 included, tweens y alone and keeps the current x and z,
                // while DOTween's axis constraint can also pick x or z alone.
                if (axis == 0)
                {
                    value.x = Lerp(s.x, e.x, f);
                    value.z = Lerp(s.z, e.z, f);
                }
                value.y = Lerp(s.y, e.y, f);
                setter(value);
            });
        }

        /// <summary>A colour tween; alphaOnly leaves the current RGB alone.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> ColorTween(object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration, bool alphaOnly)
        {
            return Make<Color, Color, ColorOptions>(target, endValue, duration, getter, (s, e, f) =>
            {
                Color value = getter();
                if (!alphaOnly)
                {
                    value.r = Lerp(s.r, e.r, f);
                    value.g = Lerp(s.g, e.g, f);
                    value.b = Lerp(s.b, e.b, f);
                }
                value.a = Lerp(s.a, e.a, f);
                setter(value);
            });
        }

        internal static TweenerCore<float, float, FloatOptions> FloatTween(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Make<float, float, FloatOptions>(target, endValue, duration, getter, (s, e, f) => setter(Lerp(s, e, f)));
        }

        /// <summary>A rotation through Euler angles, the shortest way round (RotateMode.Fast).</summary>
        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> RotationTween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make<Quaternion, Vector3, QuaternionOptions>(target, endValue, duration, getter, (s, e, f) =>
            {
                setter(new Vector3(
                    s.x + ShortestAngle(s.x, e.x) * f,
                    s.y + ShortestAngle(s.y, e.y) * f,
                    s.z + ShortestAngle(s.z, e.z) * f));
            });
        }

        private static float ShortestAngle(float from, float to)
        {
            float difference = (to - from) % 360f;
            if (difference > 180f)
            {
                difference -= 360f;
            }
            else if (difference < -180f)
            {
                difference += 360f;
            }
            return difference;
        }
    }
}
