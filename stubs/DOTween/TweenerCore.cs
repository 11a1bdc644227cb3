// Stand-in for DOTween's TweenerCore<T1,T2,TPlugOptions> (Demigiant DOTween).
using System;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Tweens a T1 value held by the target through T2 start/end values. The shortcut that makes
    /// it supplies how to read the start value and how to write an eased point between start and end.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T2 startValue;
        internal T2 endValue;
        internal bool hasFromValue;
        internal Func<T2> readStart;
        internal Action<T2, T2, float> apply;

        internal TweenerCore(object tweenTarget, T2 end, float tweenDuration, Func<T2> startReader, Action<T2, T2, float> applier)
        {
            target = tweenTarget;
            endValue = end;
            duration = Math.Max(0f, tweenDuration);
            readStart = startReader;
            apply = applier;
        }

        internal override bool Startup()
        {
            if (!hasFromValue)
            {
                startValue = readStart();
            }
            return true;
        }

        internal override void ApplyPosition(float atPosition)
        {
            float eased = duration <= 0f ? 1f : EaseManager.Evaluate(easeType, atPosition, duration, easeOvershootOrAmplitude);
            apply(startValue, endValue, eased);
        }

        /// <summary>Makes this a FROM tween: it starts at fromValue (set at once if asked).</summary>
        internal void SetFrom(T2 fromValue, bool setImmediately)
        {
            startValue = fromValue;
            hasFromValue = true;
            if (setImmediately && !IsTargetDestroyed)
            {
                apply(startValue, endValue, 0f);
            }
        }
    }
}
