// Stand-in for DOTween's EaseManager (Demigiant DOTween): the easing equations.
using System;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        private const float HalfPi = (float)(Math.PI * 0.5);
        private const float TwoPi = (float)(Math.PI * 2);

        /// <summary>Eased progress (0 at the start, 1 at the end; may overshoot) at time of duration.</summary>
        internal static float Evaluate(Ease ease, float time, float duration, float overshootOrAmplitude, float period = 0f)
        {
            if (duration <= 0f)
            {
                return 1f;
            }
            float t = time / duration;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return -(float)Math.Cos(t * HalfPi) + 1f;
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * t * t;
                    }
                    t -= 1f;
                    return -0.5f * (t * (t - 2f) - 1f);
                case Ease.InExpo:
                    return time == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo:
                    return time >= duration ? 1f : -(float)Math.Pow(2, -10 * t) + 1f;
                case Ease.OutCirc:
                    t -= 1f;
                    return (float)Math.Sqrt(1f - t * t);
                case Ease.InBack:
                    return t * t * ((overshootOrAmplitude + 1f) * t - overshootOrAmplitude);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((overshootOrAmplitude + 1f) * t + overshootOrAmplitude) + 1f;
                case Ease.OutBounce:
                    return BounceOut(t);
                case Ease.OutElastic:
                    return ElasticOut(t, duration, overshootOrAmplitude, period);
                // Any other Ease value falls back to OutQuad in this stub; DOTween gives each of
                // its eases its own curve.
                default:
                    return -t * (t - 2f);
            }
        }

        private static float BounceOut(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        private static float ElasticOut(float t, float duration, float amplitude, float period)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            if (period == 0f)
            {
                period = duration * 0.3f;
            }
            float s;
            if (amplitude < 1f)
            {
                amplitude = 1f;
                s = period / 4f;
            }
            else
            {
                s = period / TwoPi * (float)Math.Asin(1f / amplitude);
            }
            return (float)(amplitude * Math.Pow(2, -10 * t) * Math.Sin((t * duration - s) * TwoPi / period) + 1);
        }
    }
}
