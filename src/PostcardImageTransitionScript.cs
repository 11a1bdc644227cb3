/*
 * Swaps the sprite on an Image with a masked dissolve run by DOTween on the image's material.
 * FadeOutIntoNextSprite animates the material's cutoff and alpha down over 0.8 s, then
 * ReadyForNewImageAndFade puts in the stored sprite and FadeIn runs the reverse over 3 s; with no
 * visible image it goes straight to the swap.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PostcardImageTransitionScript : MonoBehaviour
{
    private Material myMaterial;
    private Image image;
    public Sprite fadeOutTexture;
    public Sprite fadeInTexture;

    private Sprite nextSprite;
    
    private void Awake()
    {
        image = GetComponent<Image>();
        myMaterial = image.material;
    }

    void TestPressFadeInOut()
    {
        FadeOutIntoNextSprite(image.sprite);
    }

    public void Reset()
    {
        // Stops running tweens so a pending completion callback cannot show the image again.
        myMaterial.DOKill();
        image.enabled = false;
    }

    public void FadeIn()
    {
        image.enabled = true;
        myMaterial.SetTexture("_AlphaMaskTex", fadeInTexture.texture);
        myMaterial.DOFloat(1f, "_AlphaCutOff", 3f).From(0f);
        myMaterial.DOFade(1f, 3f).From(1/2f);
    }

    public void ReadyForNewImageAndFade()
    {
        image.sprite = null;
        image.sprite = nextSprite;
        image.enabled = true;
        FadeIn();
    }

    public void SetNextSpriteAndWait(Sprite _nextSprite)
    {
        nextSprite = _nextSprite;
    }

    public void FadeOutIntoNextSpriteFromWait()
    {
        // Skips when the wanted sprite is already on screen.
        if (nextSprite == image.sprite && image.enabled)
        {
            return;
        }
        FadeOutIntoNextSprite(nextSprite);
    }
    
    public void FadeOutIntoNextSprite(Sprite _nextSprite)
    {
        nextSprite = _nextSprite;
        
        if (image.sprite == null || !image.enabled)
        {
            ReadyForNewImageAndFade();
            return;
        }
        // Earlier tweens are killed first so an unfinished fade-in does not fight the fade-out.
        myMaterial.DOKill();
        myMaterial.SetTexture("_AlphaMaskTex", fadeOutTexture.texture);
        myMaterial.DOFloat(0f, "_AlphaCutOff", .8f).From(1f);
        myMaterial.DOFade(1/2f, .8f).From(1f).OnComplete(ReadyForNewImageAndFade);
    }
}
