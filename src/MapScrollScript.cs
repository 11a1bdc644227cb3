/*
 * A ScrollRect that can glide its content to a vertical target with a damped spring, run in
 * LateUpdate after the base scroll update. AutoScrollTo clamps the target to the scrollable range
 * and seeds a velocity; LateUpdate then accelerates toward the target, damps the velocity and
 * stops once both distance and speed are tiny. A user drag cancels gliding, and AutoScrollTo is
 * ignored while a drag is in progress.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

public class MapScrollScript : ScrollRect
{
    /// <summary>
    /// Share of velocity removed per second in LateUpdate, scaled by frame time.
    /// </summary>
    private float dampening = 5f;
    private float acceleration = 5f;

    private float _velocity;
    private float _autoScrollToContentPosition;
    private bool autoScrolling = false;
    public float autoScrollToContentPosition { get { return _autoScrollToContentPosition; } }
    Vector2 tempAnchosPos;
    private bool dragging;

    public void StopAutoScroll()
    {
        autoScrolling = false;
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        autoScrolling = false;
        dragging = true;

        base.OnBeginDrag(eventData);
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;

        base.OnEndDrag(eventData);
    }
    public bool IsAutoScrolling()
    {
        return autoScrolling;
    }

    /// <summary>
    /// scrollPosition is a content anchoredPosition.y; percentOfViewport moves it up by that share
    /// of the viewport height, so 0.25 with a 400 viewport targets 100 units earlier. A modifier
    /// above 100 jumps straight to the target.
    /// </summary>
    public void AutoScrollTo(float scrollPosition, float percentOfViewport = 0, float accelerationModifier = 1)
    {
        if (dragging)
        {
            return;
        }
        autoScrolling = true;

        //align top
        scrollPosition -= percentOfViewport * viewport.rect.height;
        _autoScrollToContentPosition = Mathf.Max(0, scrollPosition);

        // Clamps the target to the first and the last full view. Content 1000 high with a 400
        // viewport gives 0 to 600; content shorter than the viewport gives 0.
        if (viewport.rect.height + _autoScrollToContentPosition > content.rect.height)
        {
            _autoScrollToContentPosition = Mathf.Max(0, content.rect.height - viewport.rect.height);
        }

        float difference = _autoScrollToContentPosition - content.anchoredPosition.y;

        if (Mathf.Abs(difference) > .01f)
        {
            // The starting velocity uses the fixed time step rather than frame time; a difference
            // of 200, acceleration 5 and a 0.02 step give 20.
            _velocity = difference * acceleration * Time.fixedDeltaTime * accelerationModifier;
        }
        else
        {
            _velocity = 0f;
        }

        // DANGER CODE: SKIPS ALL AUTOSCROLLING
        if(accelerationModifier > 100) {
            tempAnchosPos = content.anchoredPosition;
            tempAnchosPos.y = _autoScrollToContentPosition;
            SetContentAnchoredPosition(tempAnchosPos);
            autoScrolling = false;
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (autoScrolling)
        {
            tempAnchosPos = content.anchoredPosition;

            // Clamped again every frame because content or viewport height can change while
            // gliding.
            if (viewport.rect.height + _autoScrollToContentPosition > content.rect.height)
            {
                _autoScrollToContentPosition = Mathf.Max(0, content.rect.height - viewport.rect.height);
            }

            float difference = _autoScrollToContentPosition - tempAnchosPos.y;

            // Damping runs before acceleration; at 60 fps each frame keeps about 1 - 5/60 of the
            // velocity.
            _velocity -= _velocity * dampening * Time.deltaTime;

            if (Mathf.Abs(difference) > .01f)
            {
                _velocity += difference * acceleration * Time.deltaTime;
            }
            else if (Mathf.Abs(_velocity) < .02f)
            {
                _velocity = 0f;
            }

            tempAnchosPos.y += _velocity * Time.deltaTime;
            SetContentAnchoredPosition(tempAnchosPos);

            // The stop test uses the distance measured before this frame's move.
            if (Mathf.Abs(difference) < .01f && Mathf.Abs(_velocity) < .01f)
            {
                autoScrolling = false;
            }
        }
    }

    public bool IsViewPortFilled()
    {
        // Allows 10 units of slack, so content slightly shorter than the viewport still counts as
        // filled.
        return content.rect.height >= viewport.rect.height-10f;
    }

    /// <summary>
    /// True when the bottom edge of the viewport is within accuracy of the bottom of the content.
    /// </summary>
    public bool IsAtEnd(float accuracy = .1f)
    {
        return content.anchoredPosition.y + viewport.rect.height + accuracy >= content.rect.height;
    }

    internal void AutoScrollToEnd()
    {
        // The target is negative when content is shorter than the viewport; AutoScrollTo clamps it
        // to 0.
        AutoScrollTo(content.rect.height - viewport.rect.height);
    }

    /// <summary>
    /// Moves directly with no glide; an auto-scroll in progress is not stopped and keeps pulling
    /// toward its own target.
    /// </summary>
    internal void JumpToTop()
    {
        tempAnchosPos = content.anchoredPosition;
        tempAnchosPos.y = 0;
        SetContentAnchoredPosition(tempAnchosPos);
    }

    internal float GetVelocity()
    {
        return _velocity;
    }
}
