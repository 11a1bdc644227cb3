/*
 * Animates a newly revealed stamp onto its slot. BeginPlay places the thumbnail 5 units below the
 * target with matching rotation and activates it. OnReadyForImage copies the sprite to the target,
 * makes the target opaque white, and destroys the thumbnail.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class JournalAchievementStampThumbFlyIn : MonoBehaviour
{
	public Image mainImage;
	public RectTransform rectTran;

	Image targetImage;

	public void BeginPlay(Image _targetImage, Sprite nextSprite)
	{
		targetImage = _targetImage;
		mainImage.sprite = nextSprite;
		rectTran.anchoredPosition = targetImage.rectTransform.anchoredPosition + Vector2.down * 5;
		rectTran.rotation = targetImage.rectTransform.rotation;
		gameObject.SetActive(true);
	}

	private void OnReadyForImage()
	{
		targetImage.sprite = mainImage.sprite;
		targetImage.color = Color.white;
		Destroy(this.gameObject);
	}
}
