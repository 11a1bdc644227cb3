// Stand-in for DOTween's DOTweenModuleUI (Demigiant DOTween): tweens on RectTransform and CanvasGroup.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenFactory.FloatTween(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2Tween(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, 0, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2Tween(target, () => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(endValue, 0f), duration, 1, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2Tween(target, () => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(0f, endValue), duration, 2, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2Tween(target, () => target.anchorMax, x => target.anchorMax = x, endValue, duration, 0, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector2Tween(target, () => target.anchorMin, x => target.anchorMin = x, endValue, duration, 0, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOPivot(this RectTransform target, Vector2 endValue, float duration)
        {
            return TweenFactory.Vector2Tween(target, () => target.pivot, x => target.pivot = x, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOPivotX(this RectTransform target, float endValue, float duration)
        {
            return TweenFactory.Vector2Tween(target, () => target.pivot, x => target.pivot = x, new Vector2(endValue, 0f), duration, 1);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOPivotY(this RectTransform target, float endValue, float duration)
        {
            return TweenFactory.Vector2Tween(target, () => target.pivot, x => target.pivot = x, new Vector2(0f, endValue), duration, 2);
        }
    }
}
