/*
 * Each frame, eases the content rect's height toward the branch text's height, floored at 565,
 * using a damped spring.
 */
using System;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class PostCardScrollViewSize : MonoBehaviour
    {
        [SerializeField] private RectTransform _branchTextRectTransform;
        [SerializeField] private RectTransform _contentRectTransform;
        [SerializeField] private TMPro.TextMeshProUGUI _text;

        private float minHeight = 565f, velocity = 16f;
        public float dampening = 9f, acceleration = 16f;
        
        private float _heightLastFrame; 
        
        private void OnEnable()
        {
            RectTransform canvas = GetComponentInParent<RectTransform>();
        }

        private void Update()
        {
            // The frame is skipped only when both the content height and the new target are within
            // 0.01 of the previous target.
            if (Math.Abs(_contentRectTransform.sizeDelta.y - _heightLastFrame) < .01f)
                if (Math.Abs(Mathf.Max(_branchTextRectTransform.rect.height, minHeight) - _heightLastFrame) < .01f)
                    return;
            _heightLastFrame = Mathf.Max(_branchTextRectTransform.rect.height, minHeight);
            
            float diff = _heightLastFrame - _contentRectTransform.sizeDelta.y;
            
            // Example: velocity 16, dt 0.02, target 600, content 565. Damping leaves 13.12 and the
            // pull adds 11.2, giving 24.32, so the height grows by about 0.49.
            velocity -= velocity * dampening * Time.deltaTime;
            if (Mathf.Abs(diff) > 0.01f)
                velocity += diff * acceleration * Time.deltaTime;
            else if (Mathf.Abs(velocity) < 0.02f)
                velocity = 0.0f;
            
            // Multiplying by Vector2.up also zeroes the width delta.
            _contentRectTransform.sizeDelta = (_contentRectTransform.sizeDelta.y + velocity * Time.deltaTime) * Vector2.up;
        }
    }
}
