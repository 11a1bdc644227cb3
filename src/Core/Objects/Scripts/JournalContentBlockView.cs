/*
 * Displays one journal content block: text with an optional inline sketch, a standalone sketch, or
 * an achievement list or item. The static SetupBlockDataHeight first measures the block using
 * per-type sample views, and SetupFromJournalContentBlockData then positions and colours an
 * instance. FadeIn reveals unrevealed blocks when JournalView raises its ready-to-fade event.
 * Sketches load asynchronously into the shared block data.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using TMPro;
using Core.Objects.Classes;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

namespace Core.Objects.Scripts
{
    // this class inherits Monobehaviour
    public class JournalContentBlockView : MonoBehaviour
    {
        //CONSTRAINTS
        private const float CONTAINER_WIDTH             = 650f;
        /// <summary>
        /// Layout sizes in UI units: standalone images fit a 650 width, and achievement blocks
        /// always take the maximum height of 666.
        /// </summary>
        private const float CONTAINER_HEIGHT_MAX        = 666f;
        private const float CONTAINER_HEIGHT_LANDSCAPE_IMAGE = 210f;
        private const float CONTAINER_HEIGHT_PORTRAIT_IMAGE = 420f;
        
        private const float CONTAINER_IMG_IN_TEXT_WIDTH     = 136f;
        /// <summary>
        /// Inline images are fitted into a 136 by 166 box, since 210 minus 44 is 166.
        /// </summary>
        private const float CONTAINER_IMG_IN_TEXT_HEIGHT    = CONTAINER_HEIGHT_LANDSCAPE_IMAGE - 44;
    
        /// <summary>
        /// Indexed by the integer value of the block type and read by SetupBlockDataHeight. A null
        /// entry, or one without a text field, makes that type measured as an image block.
        /// </summary>
        public static JournalContentBlockView[] BlockViewSamplesByBlockType;
        
        //COMPONENTS
        public Image                                    myImage;
        public TextMeshProUGUI                          textField;       
        //PRIVATE VARIABLES
        [SerializeField] private Color                  visibleTextColor;
        [SerializeField] private Color                  visibleImageColor;
        [SerializeField] private RectTransform          rectTransform;

        private Vector2                                 blockPosition;

        [HideInInspector] public JournalContentBlockData  _blockData;
        
        private Color  clearImageColor;
        private Color clearTextColor;
        
        public JournalAchievementListView achievementListView;
        public JournalAchievementItemView achievementItemView;
        
        #region BLOCK DATA AND REFRESHING THE VIEW

        public void SetupFromJournalContentBlockData(ref JournalContentBlockData blockData)
        {
            // The transparent colours are derived here from the visible ones, so FadeInCoroutine
            // relies on this setup having run first.
            clearImageColor = visibleImageColor;
            clearImageColor.a = 0f;

            clearTextColor = visibleTextColor;
            clearTextColor.a = 0f;

            _blockData = blockData;

            blockPosition = rectTransform.anchoredPosition;
            blockPosition.y = blockData.pageY;
            rectTransform.anchoredPosition = blockPosition;
            
            // Achievement blocks carry an integer in their text; a value that fails to parse
            // becomes 0. These blocks return before any text or image handling.
            if(blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.AchievementList)
            {
                int achieveValue = 0;
                int.TryParse( blockData.text, out achieveValue);
                achievementListView.PopulateFromDataModel(achieveValue);
                return;
            }
            else if(blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.AchievementItem)
            {
                achievementItemView = GetComponent<JournalAchievementItemView>();
                int achieveValue = 0;
                int.TryParse( blockData.text, out achieveValue);
                achievementItemView.PopulateFromDataModel(achieveValue);
                return;
            }
            else if(textField != null)
            {
                textField.enabled = true;                 
                textField.text = _blockData.GetFormattedText();         
                
                if(!_blockData.revealed)
                    textField.color = clearTextColor;
                else
                    textField.color = visibleTextColor;
            }

            if( myImage != null)
            {
                LoadMyImageIfNull(blockData);

                if(!_blockData.revealed)
                    myImage.color = clearImageColor;
                else
                    myImage.color = visibleImageColor;

                // The image is sized to its measured height only when the block is at most 11
                // units taller. A standalone image block is always imageHeight plus 10, so it
                // qualifies, while a text block much taller than its sketch keeps the image's
                // current size.
                if( blockData.height - 11f <= blockData.imageHeight)
                {
                    myImage.GetComponent<RectTransform>().SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, blockData.imageHeight);
                }
            }
        } 

        #endregion

        public void FadeIn()
        {    
            // Unsubscribing first makes each subscription trigger at most one fade, even when the
            // block is skipped below.
            if(JournalView.Instance != null)
                JournalView.Instance.OnReadyToFadeNewContentInEvent -= FadeIn;                          
            
            if(!isActiveAndEnabled)
            { 
                Debug.Log("Game object is not active");
                return;
            }
        
            if(_blockData == null || _blockData.revealed)
                return;
            
            StartCoroutine( FadeInCoroutine());
        }

        IEnumerator FadeInCoroutine()
        {     
            // Waits two frames before starting. revealed is set before animating, so later FadeIn
            // calls return early.
            yield return null;
            yield return null;
            _blockData.revealed = true;

            if(textField != null)
            {          
                textField.DOColor( visibleTextColor, 1).SetDelay(0.1f);
            }
 
            yield return null;  
            if(myImage != null)
            {
                float timer = 0;
                // Text fades through a DOTween tween. The image is blended manually over about one
                // second of frame time and then snapped to the exact visible colour.
                while (timer < 1)
                {
                    yield return null;
                    timer += Time.deltaTime;
                    myImage.color = Color.Lerp(clearImageColor, visibleImageColor, timer);
                }	
                myImage.color = visibleImageColor;
            }
        }  
        
        void OnDestroy()
        {
            RemoveFadeListeners();
        }
        
        public void AddFadeListenersIfAppropriate()
        {
            if(JournalView.Instance != null && _blockData != null && !_blockData.revealed)
            {
                // Removing before adding keeps the handler from being subscribed twice.
                JournalView.Instance.OnReadyToFadeNewContentInEvent -= FadeIn;
                JournalView.Instance.OnReadyToFadeNewContentInEvent += FadeIn;
            }
        }
        
        public void RemoveFadeListeners()
        {
            if(JournalView.Instance != null)
                JournalView.Instance.OnReadyToFadeNewContentInEvent -= FadeIn;                          
        }
        
        
        void Start()
        {
            //If blank images, attach Corresponding Sketch
            if( myImage != null)
            {
                LoadMyImageIfNull(_blockData);
                            
                myImage.overrideSprite = _blockData.image;
            }
        }

        /// <summary>
        /// Requests the named sub-sprite of the sketch atlas only when no sprite is set and a
        /// source name exists. The result lands on the block data when the asynchronous load
        /// completes, not when this method returns.
        /// </summary>
        static void LoadMyImageIfNull(JournalContentBlockData blockData)
        {
            if(blockData.image == null && blockData.imageSrc.Length > 0)
            {
                string address = "SketchesAtlas[" + blockData.imageSrc + "]";
                Addressables.LoadAssetAsync<Sprite>(address).Completed += handle =>
                {
                    if (handle.Result != null)
                    {
                        blockData.image = handle.Result;
                    }
                };
            }
        }

        /// <summary>
        /// Text blocks take the preferred text height at the sample's width, raised if needed to
        /// fit an inline image plus 10. Image-only blocks get imageHeight plus 10. With no sprite
        /// yet, height is left unchanged.
        /// </summary>
        public static void SetupBlockDataHeight( JournalContentBlockData blockData)
        {
            JournalContentBlockView sample = BlockViewSamplesByBlockType[ (int)blockData.blockType];
            if (blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.AchievementList || blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.AchievementItem)
            {
                blockData.height = CONTAINER_HEIGHT_MAX;
            }
            else if( sample != null && sample.textField != null)
            {
                LoadMyImageIfNull(blockData);
            
                blockData.height = sample.textField.GetPreferredValues( blockData.GetFormattedText(), sample.textField.rectTransform.sizeDelta.x, float.PositiveInfinity).y;
            
                if(blockData.image != null)
                {
                    float imgHeight = CONTAINER_IMG_IN_TEXT_HEIGHT;
                    float imgRatio = blockData.image.rect.width/blockData.image.rect.height;

                    // Scales the image to the 136 width unless that would exceed the 166 cap. For
                    // example, a 400 by 200 sprite (ratio 2) gets height 68, so the block is at
                    // least 78 tall.
                    if( CONTAINER_IMG_IN_TEXT_WIDTH / imgRatio< CONTAINER_IMG_IN_TEXT_HEIGHT)
                        imgHeight = CONTAINER_IMG_IN_TEXT_WIDTH/imgRatio;

                    blockData.imageHeight = imgHeight;
                
                    if( imgHeight+10f > blockData.height) 
                        blockData.height = imgHeight+10f;
                }
            }
            else
            {
                LoadMyImageIfNull(blockData);
            
                if(blockData.image != null)
                {
                    float imgHeight = CONTAINER_HEIGHT_LANDSCAPE_IMAGE;

                    if(blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.imagePortrait)
                        imgHeight = CONTAINER_HEIGHT_PORTRAIT_IMAGE;
                
                    float imgRatio = blockData.image.rect.width/blockData.image.rect.height;

                    // Fits the image to the 650 width within the type's cap. A 1300 by 400 sprite
                    // gets 200 and a block height of 210. A 600 by 900 portrait sprite would need
                    // 975, so it is capped at 420, giving 430.
                    if( CONTAINER_WIDTH / imgRatio< imgHeight)
                        imgHeight = CONTAINER_WIDTH/imgRatio;

                    blockData.imageHeight = imgHeight;
                    blockData.height = imgHeight+10f;
                }
            }

            // Set in every branch, including when no height could be derived.
            blockData.calculatedHeight = true;
        }
    }
}
