/*
 * Animates a copy of a stamp. It appears where a given stamp sits, flies up, drops onto a random
 * spot near its parent's origin, then releases its animator. Setup must be called first; it chains
 * StampFlyUp after a 0.5s delay. StampFlyUp chains StampFlyDown and then StampInPlace through
 * tween completion callbacks, all sharing the start and end position fields.
 */
using Core.Arch;
using DG.Tweening;
using Core.Objects.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class FlyingStampScript : MonoBehaviour
{
    public Image stampFrontImage;
    public RectTransform rectTransform;
    private Vector2 startAnchorPosition, endAnchorPosition;

    public Animator anim;
    
    public void Setup(StampScript stampScript)
    {
        stampFrontImage.sprite = stampScript.stampImage.sprite;
        
        startAnchorPosition = Vector2.zero;
        endAnchorPosition = Vector2.zero;

        RectTransform tempParent = rectTransform.parent.GetComponent<RectTransform>();
        
        // Borrows the stamp's parent to take its anchored position. It then returns to the
        // original parent keeping world position, so the copy lands over the stamp.
        rectTransform.SetParent(stampScript.rectTran.parent);
        rectTransform.anchoredPosition = stampScript.rectTran.anchoredPosition;
        rectTransform.SetParent(tempParent, true);

        startAnchorPosition = rectTransform.anchoredPosition;
        
        // The end point is within 15 horizontally and 5 vertically of the parent's anchor origin.
        endAnchorPosition.x = Random.Range(-15f, 15f);
        endAnchorPosition.y = Random.Range(-5f, 5f);

        rectTransform.anchoredPosition = startAnchorPosition;
        
        DOVirtual.DelayedCall(0.5f, StampFlyUp, false);
    }

    private void StampFlyUp()
    {
        // Rises 1000 and shifts 60 right over 0.25s, while scale and tilt run for 0.5s, past the
        // rise.
        startAnchorPosition.y += 1000f;
        startAnchorPosition.x += 60f;

        rectTransform.DOAnchorPos(startAnchorPosition, 0.25f).SetEase(Ease.Linear).OnComplete(StampFlyDown);
        rectTransform.DOScale(Vector3.one * 0.75f, 0.5f).SetEase(Ease.Linear);
        rectTransform.DORotate(Vector3.forward * Random.Range(-10f, 10f), 0.5f);
    }

    void StampFlyDown()
    {
        anim.Play("PlaceStamp");
        // Holds the PlaceStamp animation paused until the drop finishes.
        anim.speed = 0f;
        
        // Keeping the raised height but using the end x makes the drop straight down.
        startAnchorPosition.x = endAnchorPosition.x;
        
        // From with true applies the raised start immediately, then tweens to the end point.
        rectTransform.DOAnchorPos(endAnchorPosition, 0.25f).SetEase(Ease.Linear).From(startAnchorPosition, true).OnComplete(StampInPlace);
    }

    void StampInPlace()
    {
        anim.speed = 1f;
    }
}
