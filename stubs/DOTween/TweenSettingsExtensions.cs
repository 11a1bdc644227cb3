// Stand-in for DOTween's TweenSettingsExtensions (Demigiant DOTween): chained settings.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            t.easeOvershootOrAmplitude = 1.70158f;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.easeType = ease;
            t.easeOvershootOrAmplitude = overshoot;
            return t;
        }

        /// <summary>Waits this long before starting (not for sequences, nor once started).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t is Sequence || t.isSequenced || t.position > 0f || t.isComplete)
            {
                return t;
            }
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.InsertAt(s.duration, t);
            return s;
        }

        public static Sequence Prepend(this Sequence s, Tween t)
        {
            s.PrependTween(t);
            return s;
        }

        /// <summary>Starts from fromValue instead of the current value; goes to the end value given.</summary>
        public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, T2 fromValue, bool setImmediately = true) where TPlugOptions : struct
        {
            t.SetFrom(fromValue, setImmediately);
            return t;
        }

        /// <summary>A colour tween from the current colour with this alpha.</summary>
        public static TweenerCore<Color, Color, ColorOptions> From(this TweenerCore<Color, Color, ColorOptions> t, float fromAlphaValue, bool setImmediately = true)
        {
            Color from = t.IsTargetDestroyed ? t.endValue : t.readStart();
            from.a = fromAlphaValue;
            t.SetFrom(from, setImmediately);
            return t;
        }

        /// <summary>A vector tween from (fromValue, fromValue, fromValue).</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> From(this TweenerCore<Vector3, Vector3, VectorOptions> t, float fromValue, bool setImmediately = true)
        {
            t.SetFrom(new Vector3(fromValue, fromValue, fromValue), setImmediately);
            return t;
        }
    }
}
