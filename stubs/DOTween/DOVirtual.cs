// Stand-in for DOTween's DOVirtual (Demigiant DOTween): tweens of no target.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>Tweens a float from..to, passing each new value to onVirtualUpdate.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return TweenFactory.FloatTween(null, () => value, x =>
            {
                value = x;
                if (onVirtualUpdate != null)
                {
                    DOTween.InvokeCallback(() => onVirtualUpdate(x));
                }
            }, to, duration);
        }

        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType, float overshoot)
        {
            return from + (to - from) * EaseManager.Evaluate(easeType, lifetimePercentage, 1f, overshoot);
        }

        /// <summary>Calls back after delay seconds, of real time unless ignoreTimeScale is false.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            TweenerCore<float, float, FloatOptions> tween = TweenFactory.FloatTween(null, () => 0f, x => { }, 0f, delay);
            tween.isIndependentUpdate = ignoreTimeScale;
            tween.onInternalComplete = callback;
            return tween;
        }
    }
}
