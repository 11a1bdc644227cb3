/*
 * Plays the intro video behind a fading overlay, lets the player reveal and then use a skip
 * prompt, and advances the scene when the video ends or is skipped. OnEnable hides the skip
 * controls, reads input player 0 and starts BeginVideo; Update turns the first UISubmit press into
 * RevealSkipButton and any later one into VideoComplete. FinishVideoNoFade and VideoComplete share
 * IsAlreadyCompleted, so SceneDirector.Instance.Next runs at most once between them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Video;
using Rewired;
using Core.Arch;
using Core.Control.Directors;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;

public class IntroVideoController : MonoBehaviour
{

    [Header("Video")]
    [SerializeField]
    private Image _fadeImage;
    public VideoPlayer VideoPlayer;
    public Core.Objects.Scripts.FadeScript Fade;
    private Player player;

    [Header("Skip")]
    [SerializeField]
    private Button skipButton;
    [SerializeField]
    private Image skipShadowImage;
    [SerializeField]
    private Image skipMainImage;
    [SerializeField]
    private TextMeshProUGUI skipText;

    private bool skipButtonIsRevealed;

    private bool IsAlreadyCompleted;


    void OnEnable()
    {
        // Analytics: Screen visit
        AnalyticsEvent.ScreenVisit("IntroVideo", null);

        skipButton.gameObject.SetActive(false);
        skipMainImage.gameObject.SetActive(false);
        skipShadowImage.gameObject.SetActive(false);
        skipText.gameObject.SetActive(false);
        player = ReInput.players.GetPlayer(0);

        // The natural end of the video goes through FinishVideoNoFade, which removes this handler
        // again.
        VideoPlayer.loopPointReached += FinishVideoNoFade;
        StartCoroutine(BeginVideo());
    }

    private IEnumerator BeginVideo()
    {
        // Begin the video
        VideoPlayer.Prepare();
        // The break leaves the loop after one wait, so playback starts about a second later
        // whether or not preparation has finished.
        while (!VideoPlayer.isPrepared)
        {
            yield return new WaitForSeconds(1);
            break;
        }
        _fadeImage.DOFade(0, 2);
        VideoPlayer.Play();

        // Analytics: Video
        AnalyticsEvent.CutsceneStart("IntroVideo", null);
    }

    public void RevealSkipButton()
    {
        if (!skipButtonIsRevealed)
        {
            skipButtonIsRevealed = true;
            skipButton.gameObject.SetActive(true);
            skipMainImage.gameObject.SetActive(true);
            skipShadowImage.gameObject.SetActive(true);
            // The shadow's object is active but its Image stays disabled, so it stays invisible
            // while its alpha is faded.
            skipShadowImage.enabled = false;
            skipText.gameObject.SetActive(true);
            StartCoroutine(FadeInAnimation());
        }
    }

    private void FadeSkipButton()
    {
        StartCoroutine(FadeOutAnimation());
    }

    private IEnumerator FadeInAnimation()
    {
        Color enableColor = skipMainImage.color;
        enableColor.a = 0;
        skipMainImage.color = enableColor;

        Color enableColorShadow = skipShadowImage.color;
        enableColorShadow.a = 0;
        skipShadowImage.color = enableColorShadow;

        Color textColor = skipText.color;
        textColor.a = 0;
        skipText.color = textColor;

        // 25 steps of 0.04 take alpha from 0 to 1; each wait is shorter than a frame, so the fade
        // lasts about 25 frames.
        for (int i = 0; i < 25; i++)
        {
            enableColor.a += 0.04f;
            skipMainImage.color = enableColor;

            enableColorShadow.a += 0.04f;
            skipShadowImage.color = enableColorShadow;

            textColor.a += 0.04f;
            skipText.color = textColor;

            yield return new WaitForSeconds(0.0001f);
        }
    }

    private IEnumerator FadeOutAnimation()
    {
        Color enableColor = skipMainImage.color;
        enableColor.a = 1;
        skipMainImage.color = enableColor;

        Color enableColorShadow = skipShadowImage.color;
        enableColorShadow.a = 1;
        skipShadowImage.color = enableColorShadow;

        Color textColor = skipText.color;
        textColor.a = 1;
        skipText.color = textColor;

        for (int i = 0; i < 25; i++)
        {
            enableColor.a -= 0.04f;
            skipMainImage.color = enableColor;

            enableColorShadow.a -= 0.04f;
            skipShadowImage.color = enableColorShadow;

            textColor.a -= 0.04f;
            skipText.color = textColor;

            yield return new WaitForSeconds(0.0001f);
        }

        // After roughly 25 frames alpha reaches 0, and only then is the skip button object
        // deactivated.
        skipButton.gameObject.SetActive(false);
    }

    void Update()
    {
        if (player.GetButtonDown("UISubmit"))
        {
            if (skipButtonIsRevealed)
                VideoComplete(VideoPlayer);
            else
                RevealSkipButton();
        }
    }
    public void FinishVideoNoFade(VideoPlayer source)
    {
        source.loopPointReached -= FinishVideoNoFade;
        source.Stop();
        source.clip = null;
        source.enabled = false;

        if (!IsAlreadyCompleted)
        {
            IsAlreadyCompleted = true;

            SceneDirector.Instance.Next(false);
        }
    }

    /// <summary>
    /// On the skip path playback stops at once, but the scene changes only after FadeAndFinish,
    /// while the skip prompt fades out alongside.
    /// </summary>
    public void VideoComplete(VideoPlayer source)
    {
        // Analytics: Skip Video
        AnalyticsEvent.CutsceneSkip("IntroVideo", null);
        source.Stop();
        source.clip = null;
        source.enabled = false;

        if (!IsAlreadyCompleted)
        {
            IsAlreadyCompleted = true;
            FadeSkipButton();
            StartCoroutine(FadeAndFinish());
        }
    }

    private IEnumerator FadeAndFinish()
    {
        _fadeImage.DOFade(1, 2);
        // The overlay tween lasts two seconds, but the scene advances after Fade.SmoothSpeed
        // seconds, which may end before or after it.
        yield return new WaitForSeconds(Fade.SmoothSpeed);
        SceneDirector.Instance.Next(false);
    }
}
