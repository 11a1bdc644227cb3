// Stand-in for DOTween's DOTweenModuleUI (Demigiant DOTween): tweens on UI Graphics.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenFactory.ColorTween(target, () => target.color, x => target.color = x, endValue, duration, false);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return TweenFactory.ColorTween(target, () => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration, true);
        }
    }
}
