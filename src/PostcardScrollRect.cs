/*
 * A ScrollRect that adds a damped, spring-like auto-scroll toward a target content y, a scroll
 * marker that follows the scroll position, and end-of-content checks used by the postcard
 * navigation. AutoScrollTo sets a target and a starting velocity, and LateUpdate then steps the
 * content each frame until it settles. AutoScrollToEnd keeps retargeting the end even if the
 * content grows. Dragging, the mouse wheel, ClearAutoScroll and the jump methods cancel the
 * auto-scroll. navAutoScrolling clears earlier than autoScrolling, once the content is within 10
 * units, so navigation can react before the motion fully stops.
 */
using System;
using Core.Extensions.TMProExtensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PostcardScrollRect : ScrollRect
{
    public bool IsAutoScrolling()
    {
        return autoScrolling;
    }

    public bool IsAutoScrollingFast()
    {
        // Fast means more than 0.75 units a second of auto-scroll velocity.
        return autoScrolling && Mathf.Abs(_velocity) > 0.75f;
    }
    
    public float autoScrollToContentPosition => _autoScrollToContentPosition;
    public float currentScrollRectAdditionalHeight => _currentScrollRectAdditionalHeight;
    
    public event Action OnPostcardScrolled;
    private float dampening = 25;
    private float acceleration = 100;
    
    private float _velocity;
    private float _autoScrollToContentPosition;
    /// <summary>
    /// Unclamped target kept so RecalculateAutoScrollAfterResize can clamp it again against new
    /// sizes.
    /// </summary>
    private float _requestedAutoScrollToContentPosition;
    private bool autoScrolling;
    public bool navAutoScrolling;
    private bool autoScrollingTargetIsEnd;
    private Vector2 tempAnchosPos;
    private bool dragging;
    public RectTransform scrollMarkerRect;
    public InkTextMeshProUGUI textTMP;
    private float _currentScrollRectAdditionalHeight;
    internal bool allowAutoScrollToEndIfInRange = true;

    protected override void Awake()
    {
        onValueChanged.AddListener(OnValueChanged);
    }
    
    public void ResetScroll()
    {
        _requestedAutoScrollToContentPosition = 0;
        _currentScrollRectAdditionalHeight = 0;
        autoScrolling = false;
        navAutoScrolling = false;
        dragging = false;
        _velocity = 0;
    }
    
    /// <summary>
    /// Places the marker's anchors: x is always centred, and y follows the clamped normalized
    /// position only when the content is at least 30 units taller than the viewport. For example,
    /// with a 500 viewport and 520 content, 520 &gt;= 530 fails, so the marker stays at the top.
    /// </summary>
    void OnValueChanged(Vector2 newPos)
    {
        tempAnchosPos.x = 0.5f; // maintain center at all times

        if (IsViewPortFilled(-30f))
        {
            tempAnchosPos.y = Mathf.Clamp01(verticalNormalizedPosition);
        }
        else
        {
            tempAnchosPos.y = 1f; // at the top
        }
        
        scrollMarkerRect.anchorMax = tempAnchosPos;
        scrollMarkerRect.anchorMin = tempAnchosPos;
    }
    
    public override void OnBeginDrag(PointerEventData eventData)
    {
        autoScrolling = false;
        navAutoScrolling = false;
        dragging = true;
        base.OnBeginDrag(eventData);
        // Starting a drag cancels both auto-scroll flags, and the event pulls navigation focus to
        // the scroll view.
        OnPostcardScrolled?.Invoke();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        base.OnEndDrag(eventData);
        // Letting go within 100 units of the end snaps to the end, unless
        // allowAutoScrollToEndIfInRange is off.
        if (IsAtEnd(100f) && allowAutoScrollToEndIfInRange)
        {
            AutoScrollToEnd();
        }
    }

    public void SetScrollContentSize(float additional = 0)
    {
        // Height is the text's preferred height plus the extra amount, but never less than the
        // viewport. sizeDelta is then set to (0, height).
        float finalHeight = textTMP.GetPreferredValues().y + additional;
        finalHeight = Mathf.Max(finalHeight, viewport.rect.height);
        content.sizeDelta = finalHeight * Vector2.up;
        _currentScrollRectAdditionalHeight = additional;
    }

    public float GetPercentageOverTheBottom(float scaleFactor = 0.01f)
    {
        return GetPercentageOverTheBottomCustomAnchorY(content.anchoredPosition.y, scaleFactor);
    }

    public float GetPercentageOverTheBottomCustomAnchorY(float contentAnchorY, float scaleFactor = 0.01f)
    {
        // Gives 1.1 at the exact end and less above it. For example, with viewport 500, content
        // 1000 and anchor y 0, the result is 1.1 + (-500 × 0.01) = -3.9.
        return 1.1f + ((viewport.rect.height + contentAnchorY - content.rect.height) * scaleFactor);
    }
    
    // Call this after a resize to get things 'correct'
    public void RecalculateAutoScrollAfterResize()
    {
        if (autoScrolling)
        {
            AutoScrollTo(_requestedAutoScrollToContentPosition);
        }
    }
    
    public void AutoScrollTo(float scrollPosition)
    {
        if (dragging) return;
        _requestedAutoScrollToContentPosition = scrollPosition;
        autoScrollingTargetIsEnd = false;
        autoScrolling = true;
        navAutoScrolling = true;
        _autoScrollToContentPosition = scrollPosition;
        
        // Clamps the target to the end, but never below 0 when the content is shorter than the
        // viewport.
        if (viewport.rect.height + _autoScrollToContentPosition > content.rect.height)
        {
            _autoScrollToContentPosition =  Mathf.Max(0, content.rect.height - viewport.rect.height);
        }
        
        float diff = _autoScrollToContentPosition - content.anchoredPosition.y;
        if (Mathf.Abs(diff) > .01f)
        {
            // The starting velocity is proportional to the distance: a gap of 200 with
            // acceleration 100 and a 0.02 fixed step gives 400.
            _velocity = diff * acceleration * Time.fixedDeltaTime;
        }
        else
        {
            _velocity = 0;
        }
    }
    
    protected override void LateUpdate()
    {
        base.LateUpdate();

        // Long frames (over 0.125 s) fall back to the fixed step, and other frames are clamped to
        // 0.0083–0.06666 s so the spring stays stable.
        float deltaTime = Time.deltaTime;
        if (deltaTime > 1f / 8f)
        {
            deltaTime = Time.fixedDeltaTime;
        }
        else
        {
            deltaTime = Mathf.Clamp(deltaTime, 0.0083f, 0.06666f);
        }
        
        if (autoScrolling)
        {
            tempAnchosPos = content.anchoredPosition;
            if (autoScrollingTargetIsEnd)
            {
                _autoScrollToContentPosition = content.rect.height - viewport.rect.height;
            }

            if (viewport.rect.height + _autoScrollToContentPosition > content.rect.height)
            {
                _autoScrollToContentPosition =  Mathf.Max(0, content.rect.height - viewport.rect.height);
            }

            float diff = _autoScrollToContentPosition - tempAnchosPos.y;
            // Damps the velocity first and then adds spring force toward the target. Near the
            // target, a small leftover velocity is set to zero.
            _velocity -= _velocity * dampening * deltaTime;
            if (Mathf.Abs(diff) > .01f)
            {
                _velocity += diff * acceleration * deltaTime;
            }
            else if (Mathf.Abs(_velocity) < .02f)
            {
                _velocity = 0;
            }

            tempAnchosPos.y += _velocity * deltaTime;
            SetContentAnchoredPosition(tempAnchosPos);
            
            // Full auto-scroll ends within 0.03. The looser 10-unit check releases navigation
            // sooner.
            if (Mathf.Abs(diff) < 0.03f && Mathf.Abs(_velocity) < 0.03f)
            {
                autoScrolling = false;
            }
            if (Mathf.Abs(diff) < 10f && Mathf.Abs(_velocity) < 10f)
            {
                navAutoScrolling = false;
            }
        }
        
        //clear on any user scroll action
        if (Input.GetAxisRaw("Mouse ScrollWheel") != 0)
        {
            ClearAutoScroll();
        }
    }

    public bool IsViewPortFilled(float allowance = 10f)
    {
        // A positive allowance accepts content slightly shorter than the viewport, and a negative
        // one requires it to be taller.
        return content.rect.height >= viewport.rect.height - allowance;
    }

    public bool IsAtEnd(float accuracy = 0.1f)
    {
        // With content 1000, viewport 500 and the 15 accuracy used by navigation, any anchored y
        // of 485 or more counts as the end.
        return (content.anchoredPosition.y + viewport.rect.height + accuracy >= content.rect.height);
    }
    
    /// <summary>
    /// This will also return true if we're at end or we're auto scrolling and will be at the end once we get there
    /// </summary>
    public bool IsAtEndIndludeAutoTargetIfAvailable(float accuracy = 0.1f)
    {
        // While auto-scrolling, the end test uses the target position instead of the current one.
        if (autoScrolling)
        {
            return ((_autoScrollToContentPosition + viewport.rect.height + accuracy >= content.rect.height));
        }
        
        return (content.anchoredPosition.y + viewport.rect.height + accuracy >= content.rect.height);
    }

    internal void AutoScrollToEnd()
    {
        // Set after AutoScrollTo, which clears it.
        AutoScrollTo(content.rect.height - viewport.rect.height);
        autoScrollingTargetIsEnd = true;
    }
    
    internal void JumpToTop()
    {
        tempAnchosPos = content.anchoredPosition;
        tempAnchosPos.y = 0;
        SetContentAnchoredPosition(tempAnchosPos);
        _velocity = 0;
        autoScrolling = false;
        navAutoScrolling = false;
        // Calls the value-changed listeners directly so the marker moves with the jump.
        onValueChanged?.Invoke(tempAnchosPos);
    }

    internal void JumpToBottom()
    {
        tempAnchosPos = content.anchoredPosition;
        tempAnchosPos.y = content.rect.height - viewport.rect.height;
        SetContentAnchoredPosition(tempAnchosPos);
        autoScrolling = false;
        navAutoScrolling = false;
    }

    internal float GetVelocity()
    {
        return _velocity;
    }

    public void ClearAutoScroll()
    {
        autoScrolling = false;
        navAutoScrolling = false;
    }
}
