/*
 * Reveals a RawImage overlay by tweening its uvRect y offset up to 0.5, then collapses the rect's
 * Y scale to 0 and resets the offset. MoveToAndPlay sizes and places the rect to span a vertical
 * range and scales the timing with its height, and StoreMoveToAndPlayValuesForPlayLater with
 * PlayFromStore splits that into two calls. The timing multiplier persists between plays, so
 * SetHeightAndPlay and PlayTween reuse the last value set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Serialization;

public class TextFadeInOverlayScript : MonoBehaviour
{
    public RectTransform myRect;
    private Material myMaterial;
    private Vector2 tv2;
    public RawImage myImage;

    public float uvOffsetTweenTime = 2f;
    public float scaleTweenTime = 1.5f;

    private float _timeMultiplier = 1;
    public float timeMultiplier => _timeMultiplier;
    
    private Rect tempRect;

    public float preferedHeight = 650f;
    public Ease easeType = Ease.InQuad;

    private float _position;
    private float _endPosition;

    private Tweener myTweener;

    private bool _isPlaying;
    /// <summary>
    /// True only while the flag is set and the offset tween exists and is still playing.
    /// </summary>
    public bool isPlaying => _isPlaying && myTweener != null && myTweener.IsPlaying();

    public void StoreMoveToAndPlayValuesForPlayLater(float position, float endPosition)
    {
        _position = position;
        _endPosition = endPosition;
    }
    
    public void PlayFromStore()
    {
        MoveToAndPlay(_position, _endPosition);
    }

    public void MoveToAndPlay(float position, float endPosition)
    {
        // The rect covers the range from position to endPosition, downward. For example, 100 to
        // 425 gives a height of 325 and an anchored y of -425; the multiplier is then 325 / 650 ×
        // 0.5 + 0.5 = 0.75, so the offset tween lasts 1.5 s at the default 2 s, and a height equal
        // to preferedHeight gives a multiplier of 1.
        float height = endPosition - position;
        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        tv2 = myRect.anchoredPosition;
        tv2.y = -position - height;
        myRect.anchoredPosition = tv2;


        _timeMultiplier = (height / preferedHeight * 0.5f) + 0.5f;

        PlayTween();
    }

    public void SetHeightAndPlay(float height, float delay = 0)
    {
        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        PlayTween(delay);
    }

    /// <summary>
    /// Resets the scale and uv offset, then kills earlier tweens on the rect and the previous
    /// offset tweener so a replay never runs two at once.
    /// </summary>
    public void PlayTween(float extraDelay = 0)
    {
        _isPlaying = true;
        myRect.localScale = Vector3.one;
        tempRect = myImage.uvRect;
        tempRect.y = 0;
        myImage.uvRect = tempRect;
        myImage.SetAllDirty();

        DOTween.Kill(myRect);
        myTweener?.Kill();

        // With a delay, the offset starts at 0.02 instead of 0; the scale collapse always waits
        // for the offset tween's duration plus any delay, then takes scaleTweenTime.
        if (extraDelay > 0.001f)
        {
            myTweener = DOVirtual.Float(0.02f, 0.5f, uvOffsetTweenTime * _timeMultiplier, OnTweenOffsetUpdate).SetEase(easeType).SetDelay(extraDelay);
            myRect.DOScaleY(0, scaleTweenTime).SetDelay((uvOffsetTweenTime * _timeMultiplier) + extraDelay).OnComplete(OnComplete);
        }
        else
        {
            myTweener = DOVirtual.Float(0, 0.5f, uvOffsetTweenTime * _timeMultiplier, OnTweenOffsetUpdate).SetEase(easeType);
            myRect.DOScaleY(0, scaleTweenTime).SetDelay((uvOffsetTweenTime * _timeMultiplier)).OnComplete(OnComplete);
        }
    }

    public void InstantRemove()
    {
        var scale = myRect.localScale;
        scale.y = 0;
        myRect.localScale = scale;
    }

    /// <summary>
    /// Returning the offset to 0 leaves the image at its starting uv once it has collapsed.
    /// </summary>
    private void OnComplete()
    {
        _isPlaying = false;
        OnTweenOffsetUpdate(0);
    }

    /// <summary>
    /// tempRect holds the uvRect captured in PlayTween, so only its y changes.
    /// </summary>
    private void OnTweenOffsetUpdate(float value)
    {
        tempRect.y = value;
        myImage.uvRect = tempRect;
    }
}
