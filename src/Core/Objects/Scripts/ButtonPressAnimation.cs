/*
 * Plays a short press effect on a UI element: it slides down and right by _pressTarget, then back
 * to its resting anchored position, taking 0.08 s each way.
 */
using DG.Tweening;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class ButtonPressAnimation : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _pressTarget = new Vector2(20f,20f);
        private const float _duration = 0.08f;

        private RectTransform _buttonRectTransform;
        private Vector2 _originalPosition;
        
        private void OnEnable()
        {
            _buttonRectTransform = GetComponent<RectTransform>();
            // The rest position is captured on each enable, and every press returns to it.
            _originalPosition = _buttonRectTransform.anchoredPosition;
        }

        public void DoPressClick()
        {
            DoPress();
        }
        
        public void DoPress(TweenCallback onComplete = null)
        {
            // Example: rest (100, 50) with press target (20, 20) moves to (120, 30); y is
            // subtracted so the press moves downward.
            var target = new Vector2(_originalPosition.x + _pressTarget.x, _originalPosition.y - _pressTarget.y);

            DOTween.Sequence()
                .Append(_buttonRectTransform.DOAnchorPos(target, _duration, false))
                .Append(_buttonRectTransform.DOAnchorPos(_originalPosition, _duration, false))
                .OnComplete(onComplete);
        }
    }
}
