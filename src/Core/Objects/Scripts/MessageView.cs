/*
 * Shows a notification with a styled header and body, an optional medal and an optional dimming
 * overlay. Callers set the text, medal and overlay choice first, because Open reads them when it
 * starts the slide-in. Close swaps to the broken background and flings the window away by tweening
 * its pivot and rotation. When that pivot tween ends, it hides the overlay, the stub and the whole
 * root object. Open kills those tweens, so reopening mid-close stops the hide from firing.
 */
using System;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class MessageView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _infoText;
        [SerializeField] private Button _button;
        [SerializeField] private Image _overlay;
        [SerializeField] private Image _medalImage;
        [SerializeField] private Image _snapParticles;
        
        [SerializeField] private RectTransform _windowContainer;
        [SerializeField] private RectTransform _stubEnd;

        private Image _windowContainerImage;
        [SerializeField] private Sprite _backgroundSprite;
        [SerializeField] private Sprite _backgroundBrokenSprite;
 
        /// <summary>
        /// The overlay's authored alpha, read once in Awake; Open fades back up to it after Close
        /// has faded the overlay to zero.
        /// </summary>
        private float _overlayAlpha;
        private bool _showOverlay;
        public event Action ButtonClickEvent;
        
        private Vector4 marginValues;
        private Vector2 pivotTo, pivotFrom;
        /// <summary>
        /// True from Open until Close starts, not until the close animation ends.
        /// </summary>
        public bool open;

        private void Awake()
        {
            _windowContainerImage = _windowContainer.GetComponent<Image>();
            _overlayAlpha = _overlay.color.a;
            // Hides everything from the root down, so nothing shows until that root is activated
            // again.
            transform.root.gameObject.SetActive(false);
            _button.onClick.AddListener(OnButtonClicked);
        }

        public void OnButtonClicked()
        {
            ButtonClickEvent?.Invoke();
        }
        
        public void SetMessageText(string headerText, string mainText, string separator = ":")
        {
            // Only the body goes through the Arabic fixer. With header "Gold", body "Found" and
            // the default separator, the result is "Gold" in the header style, then " : Found",
            // all inside the Notification style.
            if (Singleton<DataModel>.Instance.Language.ArabicSupport)
            {
                mainText = ArabicSupport.ArabicFixer.Fix(mainText);
            }
            _infoText.SetText("<style=\"Notification\"><style=\"NotificationHeader\">" + headerText + "</style> " + separator + " " + mainText + "</style>");         
        }
        
        public void SetMedalImage(Sprite medalSprite)
        {
            _medalImage.sprite = medalSprite;
        }

        public void SetShowOverlay(bool showOverlay)
        {
            _showOverlay = showOverlay;
        }
        
        private void FinaliseClose(){
            _overlay.enabled = false;
            _stubEnd.gameObject.SetActive(false);
            transform.root.gameObject.SetActive(false);
        }        

        public void Close()
        {
            open = false;
            _windowContainerImage.sprite = _backgroundBrokenSprite;
            
            if (_overlay.enabled)
            {
                _overlay.DOFade(0f, 0.2f);
            }

            _button.enabled = false;
            const float delay = 0f;

            pivotFrom.Set(-.01f,1);
            pivotTo.Set(-3, -1f);
            // Tweening the pivot rather than the position carries the rect off its anchored point
            // over 1 second. FinaliseClose runs only if this tween completes.
            _windowContainer.DOPivot(pivotTo, 1f).From(pivotFrom,true).SetEase(Ease.InExpo).OnComplete(FinaliseClose).SetDelay(delay);
            _windowContainer.DORotate(Vector3.forward * 20f, 0.5f).SetEase(Ease.InExpo).SetDelay(delay + 0.1f);
            
            _stubEnd.gameObject.SetActive(true);
            
            // Vector2 is a struct, so the tween above already holds its own copy and reusing
            // pivotTo cannot change it.
            pivotTo = _windowContainer.pivot;
            pivotTo.x = 1.2f;
            _stubEnd.DOPivotX(2f, 0.5f).From(pivotTo, true).SetEase(Ease.InExpo).SetDelay(delay + 0.48f);
            
            _snapParticles.gameObject.SetActive(true);
            _snapParticles.DOFade(0f, 0.5f).From(1f,true);
        }

        public void Open()
        {
            open = true;
            // Killing without completing keeps an unfinished Close from calling FinaliseClose and
            // hiding the window again.
            _windowContainer.DOKill(false);
            _stubEnd.DOKill(false);
            _medalImage.rectTransform.DOKill(false);

            _windowContainer.localRotation = Quaternion.identity;
            _snapParticles.gameObject.SetActive(false);
            _stubEnd.gameObject.SetActive(false);

            if (_windowContainerImage != null)
            {
                _windowContainerImage.sprite = _backgroundSprite;
            }
            
            // Button and overlay are switched together, so clicks reach ButtonClickEvent only when
            // the overlay is shown.
            _button.enabled = _overlay.enabled = _showOverlay;

            if (_showOverlay)
            {
                _overlay.DOKill(false);
                _overlay.DOFade(_overlayAlpha, 0.2f).From(0f);
            }

            marginValues = _infoText.margin;

            if (_medalImage.sprite != null)
            {
                _medalImage.enabled = true;                
                // The medal pops in after 0.3 seconds while the text's left margin (x) widens to
                // 80 to make room for it; with no sprite the margin goes back to 0.
                _medalImage.rectTransform.DOScale(1f, 0.45f).From(0f).SetEase(Ease.OutBack, 1.07f).SetDelay(0.3f);
                _medalImage.rectTransform.DOLocalRotate(Vector3.zero, 0.2f).From(Vector3.forward * 50f).SetDelay(0.35f);
                marginValues.x = 80f;
            }
            else
            {
                _medalImage.enabled = false;
                marginValues.x = 0f;
            }

            _infoText.margin = marginValues;
            
            pivotFrom.Set(1,1);
            pivotTo.Set(0.04f,1);
            // Slides in by moving the pivot from (1, 1) to (0.04, 1) over 0.5 seconds.
            _windowContainer.DOPivot(pivotTo, 0.5f).From(pivotFrom,true).SetEase(Ease.OutBack, 1.04f);
        }
    }
}
