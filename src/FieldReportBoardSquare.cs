/*
 * Shows one square of a field report board as a sprite that appears and disappears by tweening
 * shader properties on the square's own material copy. FadeOut hides the square, while
 * FadeOutIntoNextSprite stores a sprite in nextSprite, plays a shorter fade and lets
 * ReadyForNewImageAndFade swap the sprite in and call FadeIn. Every fade first kills the
 * material's running tweens, so an earlier fade's completion callback cannot fire and swap sprites
 * afterwards.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FieldReportBoardSquare : MonoBehaviour
{
    private Material myMaterial;
    public Image image;
    public TextMeshProUGUI numberText;

    float fadeOutTime = 0.75f;
    float fadeInTime = 1f;
    Button myButton;
    private void Awake()
    {
        image = GetComponent<Image>();

        // Each square gets its own copy so its tweens do not change other images sharing the
        // material.
        myMaterial = Instantiate(image.material);
        image.material = myMaterial;

        //If we are in debug, we can then click!
        if (Debug.isDebugBuild)
        {

            myButton = gameObject.AddComponent<Button>();
            Navigation nav = myButton.navigation;

            nav.mode = Navigation.Mode.None;
            myButton.navigation = nav;

            myButton.transition = Selectable.Transition.None;

            // Debug builds can click a square to replay a fade out and back in with its current
            // sprite; navigation and transitions are off so the added button does not alter focus
            // or visuals.
            myButton.onClick.AddListener(TestPressFadeInOut);
        }
        image.enabled = false;
    }

    private void TestPressFadeInOut()
    {
        FadeOutIntoNextSprite(image.sprite);
    }

    public void Reset()
    {

        myMaterial.DOKill();

        image.enabled = false;
    }

    public void FadeIn()
    {
        myMaterial.DOKill();
        image.enabled = true;
        myMaterial.SetTexture("_AlphaMaskTex", fadeInTexture.texture);
        myMaterial.DOFloat(1, "_AlphaCutOff", fadeInTime).From(0);
        myMaterial.DOFade(1, fadeInTime).From(0.5f);
        numberText.DOColor(textColorShow, fadeInTime * 0.25f);
    }

    public Sprite fadeOutTexture;
    public Sprite fadeInTexture;
    private Sprite nextSprite;
    public Color textColorShow;
    public Color textColorHide;
    public void ReadyForNewImageAndFade()
    {
        if (nextSprite == null)
        {
            image.enabled = false;
        }
        else
        {
            image.sprite = nextSprite;
            image.enabled = true;
            FadeIn();
        }
    }

    public void FadeOut()
    {
        // Cleared first so the completion callback hides the image instead of showing a new
        // sprite.
        nextSprite = null;
        if ((image.sprite != null) && image.enabled)
        {
            myMaterial.DOKill();
            myMaterial.SetTexture("_AlphaMaskTex", fadeOutTexture.texture);
            myMaterial.DOFloat(0, "_AlphaCutOff", fadeOutTime).From(1);
            myMaterial.DOFade(0.5f, fadeOutTime).From(1).OnComplete(ReadyForNewImageAndFade);
            numberText.DOColor(textColorHide, fadeOutTime * 0.7f);
        }
    }

    public void FadeOutIntoNextSprite(Sprite _nextSprite)
    {
        nextSprite = _nextSprite;
        if ((image.sprite != null) && image.enabled)
        {
            myMaterial.DOKill();

            myMaterial.SetTexture("_AlphaMaskTex", fadeOutTexture.texture);
            // 0.75 × 0.4 gives a 0.3-second fade, quicker than the plain 0.75-second FadeOut.
            myMaterial.DOFloat(0, "_AlphaCutOff", fadeOutTime * 0.4f).From(1);
            myMaterial.DOFade(0.5f, fadeOutTime * 0.4f).From(1).OnComplete(ReadyForNewImageAndFade);
            numberText.DOColor(textColorShow, fadeOutTime * 0.2f);
        }
        else
        {
            // A hidden or empty square skips the fade and shows the new sprite straight away.
            ReadyForNewImageAndFade();
        }
    }
}
