/*
 * Shows a circular map button that wipes in through an alpha-cutoff material and, when clicked,
 * wipes to a pressed sprite and confirms the route. Start captures the two sprites and hides both
 * images. Show, OnClick and Hide then share one material copy, built on first use by
 * SetupDynamicMaterials. The shown flag makes Show and Hide do nothing when repeated and stops
 * OnClick from acting while hidden.
 */
using System.Collections;
using Core.Arch;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class MapCircleButtonScript : MonoBehaviour
    {
        public Image dynamicImage;
        public Image staticImage;
        public Sprite alphaSprite;

        private Sprite pressedSprite;
        public Button myButton;
        private Sprite unpressedSprite;

        private Material cutOffMaterial;

        private Color unclickedColor = Color.grey;
        private Color clickedColor = Color.grey;

        private bool shown;

        private bool haveSetupDynamicMaterials = false;

        public UnityEvent OnCircleClicked;
        
        public void Show()
        {
            if (shown)
            {
                return;
            }
            
            myButton.enabled = true;
            myButton.onClick.AddListener(OnClick);

            dynamicImage.enabled = true;
            SetupDynamicMaterials();

            dynamicImage.sprite = unpressedSprite;
            cutOffMaterial.color = unclickedColor;
            
            // From(0, true) sets the cutoff to 0 at once, then tweens it to 1 over one second,
            // revealing the unpressed sprite through the mask.
            cutOffMaterial.DOFloat(1.0f, "_AlphaCutOff", 1.0f ).From( 0.0f, true);

            staticImage.enabled = false;

            dynamicImage.raycastTarget = staticImage.raycastTarget = true;

            shown = true;
        }

        public void Hide()
        {
            if (!shown)
            {
                return;
            }
            
            myButton.onClick.RemoveListener(OnClick);
            myButton.enabled = false;

            shown = false;
            
            Debug.Log("Hiding circle");

            SetupDynamicMaterials();
            
            // Only the material's alpha fades; the images stay enabled, with raycasts turned off
            // so the faded circle ignores input.
            cutOffMaterial.DOFade(0, 0.25f);
            dynamicImage.raycastTarget = staticImage.raycastTarget = false;
        }
        
        public void OnClick()
        {
            if (!shown)
            {
                return;
            }
            
            // Disabling the button blocks further clicks until the next Show, although the
            // listener stays attached until Hide.
            myButton.enabled = false;
           
            SetupDynamicMaterials();
            
            // The static image takes over the current unpressed look so it stays visible under the
            // pressed sprite while that wipes in; it is hidden again when the tween completes.
            staticImage.enabled = true;
            staticImage.color = cutOffMaterial.color;
            staticImage.sprite = dynamicImage.sprite;

            dynamicImage.enabled = true;
            dynamicImage.sprite = pressedSprite;
            dynamicImage.color = clickedColor;

            cutOffMaterial.color = Color.white;
            
            cutOffMaterial.DOFloat(1.0f, "_AlphaCutOff", 0.25f)
                .From(0.0f, true)
                .OnComplete( RemoveStatic );

            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.ConfirmRoute);
            OnCircleClicked.Invoke();
        }

        void RemoveStatic()
        {
            staticImage.enabled = false;
        }
        
        void Start()
        {
            // The inspector sprites are read crosswise: the dynamic image's sprite becomes the
            // pressed look and the static image's the unpressed one.
            pressedSprite = dynamicImage.sprite;
            unpressedSprite = staticImage.sprite;

            dynamicImage.enabled = false;
            staticImage.enabled = false;
        }

        IEnumerator StartTest()
        {
            yield return new WaitForSeconds(4f);
            
            Show();
        }
        
        void SetupDynamicMaterials()
        {
            if (haveSetupDynamicMaterials)
            {
                return;
            }

            // Instantiate copies the material so cutoff and colour changes affect this circle
            // only; running once keeps the colours read below from being overwritten by the white
            // set here.
            cutOffMaterial = Instantiate(dynamicImage.material);
            
            cutOffMaterial.SetTexture("_AlphaMaskTex", this.alphaSprite.texture );
            
            clickedColor = dynamicImage.color;
            unclickedColor = staticImage.color;
            dynamicImage.color = Color.white;
            dynamicImage.material = cutOffMaterial;

            haveSetupDynamicMaterials = true;
        }
    }
}
