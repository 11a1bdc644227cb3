using System;
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Control.Controllers;
using Core.Objects.Classes;
using DG.Tweening;
using TapticPlugin;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.UI;

// ReSharper disable CheckNamespace

namespace Core.Objects.Scripts
{
    /// <summary>
    /// Tappable.
    /// All tappable items will require a Canvas such as 'tappableLayer' parented to the Game Canvas with a canvas scaler set to 'Scale With Screen Size' - an adequate screen size (e.g. 1920x1080)
    /// Each tappable will handles its own 'ContainerPrefab' and adds a button on to it as well as holds the code which has been tappedObject
    /// The prefab used for the tappable itself is made of three parts
    /// - Container Prefab. This is a container for the Tappable content. It will have a RectTransform and will likely have a canvas and canvas renderer to support the button being clicked. 
    /// 
    /// There is a test tappable under Grandview (not big enough to make it active)
    /// </summary>
    public partial class TappableScript : BaseScript
    {
        #region Static Variables

        /// <summary>
        /// Non-background tappables, created lazily on the first CreateTappableInstance call; the
        /// static queries treat a null list as "no tappables" rather than failing.
        /// </summary>
        private static List<TappableScript> TappableScriptsList;
        // ReSharper disable once InconsistentNaming
        private static List<Tappable> _alreadyLoading = new List<Tappable>();
        /// <summary>
        /// Background-only tappables are kept apart so the ready-state queries and
        /// SetTapEnabledForAllInReadyState never see them.
        /// </summary>
        private static List<TappableScript> TappableScriptsBackgroundList;
        public static bool ATappableIsPlaying = false;
        #endregion

        #region public Variables

        public delegate void TapDelegate(Tappable tappableScript);

        public Tappable tappableData;

        #endregion

        // ReSharper disable once InconsistentNaming
        private static readonly int _available = Animator.StringToHash("Available");
        // ReSharper disable once InconsistentNaming
        private static readonly int _tapped = Animator.StringToHash("Tapped");

        /// <summary>
        /// Every container handle is kept so DestroyAll can release the Addressables instances;
        /// handles are only cleared there.
        /// </summary>
        static List<AsyncOperationHandle<GameObject>> _currentHandles = new List<AsyncOperationHandle<GameObject>>();

        private TapDelegate onTapAction;
        private bool tappingEnabled;
        private Button myButton;
        private RectTransform parentRect;
        private RectTransform contentRt;
        private RectTransform containerRt;
        private AudioClip audioClip;
        private GameObject contentInstance;
        [NonSerialized]
        [HideInInspector]
        public Animator anim;
        private bool addedAtRuntime = false;
        private bool animationWaitFinished;

        [NonSerialized]
        private Vector2 lastScreenSize = new Vector2(0, 0);
        internal bool isBackgroundOnly;
        private bool waitingForPostcardToClose;
        private Vector3 containerScaleVector;
        private Vector2 tempVector2;
        private TappableContentScript contentScript;
        private int tapCount;
        private Camera _camera;

        #region Start up

        public static void CreateTappableInstance(Tappable tappableData, GameObject parentGameObject, bool isBackgroundOnly, Action<TappableScript> onComplete)
        {
            if (TappableScriptsList == null)
            {
                TappableScriptsList = new List<TappableScript>();
                TappableScriptsBackgroundList = new List<TappableScript>();
            }
            // The container is instantiated asynchronously, so onComplete runs later than this
            // call returns and the lists stay empty until then.
            Addressables.InstantiateAsync("TappableContainer", parentGameObject.transform, false).Completed += handle =>
            {
                TappableScript tappableScript = handle.Result.GetComponent<TappableScript>();
                tappableScript.transform.localScale = Vector3.one;
                // The scale is set before the null check, so a container prefab without a
                // TappableScript throws here instead of reaching the error log.
                if (tappableScript != null)
                {
                    tappableScript.isBackgroundOnly = isBackgroundOnly;
                    tappableScript.Init(tappableData, DataModel.Instance.CurrentGameStoryType);
                    if (isBackgroundOnly) TappableScriptsBackgroundList.Add(tappableScript);
                    else TappableScriptsList.Add(tappableScript);
                    tappableScript.addedAtRuntime = true;
                    // onComplete is delayed 0.2 seconds after Init starts, but content loading is
                    // itself asynchronous, so the content may still be missing when the callback
                    // runs.
                    DOVirtual.DelayedCall(.2f, () => onComplete?.Invoke(tappableScript));
                }
                else Debug.LogError("new TappableController was null");
                // The handle is recorded even when the component was missing, so DestroyAll still
                // releases that instance.
                _currentHandles.Add(handle);
            };
        }

        internal static bool AreThereAnyTappablesReady()
        {
            if (TappableScriptsList == null) return false;
            for (int i = 0; i < TappableScriptsList.Count; i++)
            {
                if (TappableScriptsList[i].tappableData.state == TappableStateType.Ready) return true;
            }

            return false;
        }

        internal static int ReadyTappableCount()
        {
            if (TappableScriptsList == null) return 0;
            int count = 0;
            for (int i = 0; i < TappableScriptsList.Count; i++)
            {
                if (TappableScriptsList[i].tappableData.state == TappableStateType.Ready) count++;
            }

            return count;
        }

        /// <summary>
        /// The index counts only Ready tappables in list order, matching ReadyTappableCount; 0 with
        /// tappables [Ready, NotAvailable, Ready] returns the first, 1 returns the third. Out of
        /// range gives null; it throws if no tappable was ever created.
        /// </summary>
        internal static TappableScript GetFromReadyIndex(int index)
        {
            int count = 0;
            for (int i = 0; i < TappableScriptsList.Count; i++)
            {
                if (TappableScriptsList[i].tappableData.state == TappableStateType.Ready)
                {
                    if (count == index) return TappableScriptsList[i];
                    count++;
                }
            }

            return null;
        }

        /// <summary>
        /// Directly tied to LocationController's SetReadyTappableButtonRaycasterState()
        /// Call this function to manage the input allowance of a "Visible" tappable tappable if it looks clickable but isn't, and vice-versa
        /// </summary>
        public static void SetTapEnabledForAllInReadyState(bool _enabled = true)
        {
            if (TappableScriptsList == null) return;
            for (int i = 0; i < TappableScriptsList.Count; i++)
            {
                TappableScript tappableScript = TappableScriptsList[i];
                if (tappableScript.tappableData != null &&
                    tappableScript.tappableData.state == TappableStateType.Ready &&
                    tappableScript.tappableData.canTap)
                {
                    tappableScript.SetTapEnabled(_enabled);
                }
            }
        }

        /// <summary>
        /// Removal relies on isBackgroundOnly being unchanged since the script was added, otherwise
        /// the entry stays in the other list.
        /// </summary>
        private void OnDestroy()
        {
            onTapAction = null;
            if (TappableScriptsList != null)
            {
                if (isBackgroundOnly) TappableScriptsBackgroundList.Remove(this);
                else TappableScriptsList.Remove(this);
            }
        }

        /// <summary>
        /// Init resets lastScreenSize so the next LateUpdate repositions the container, and returns
        /// early with no content when the path is blank, already instantiated, or currently being
        /// loaded for the same tappable data.
        /// </summary>
        public void Init(Tappable _tappableData, GameStoryType gameStoryType)
        {
            lastScreenSize = Vector2.zero;
            tappableData = _tappableData;
            parentRect = transform.parent.GetComponent<RectTransform>();
            containerRt = GetComponent<RectTransform>();
            containerRt.localScale = Vector3.one;
            if (string.IsNullOrWhiteSpace(tappableData.ContentPrefabPath)) return;
            if (contentInstance != null) return;
            // The loading guard is keyed by the tappable's data, so a second container made for the
            // same data while the first loads stays empty, and tappables that only share a
            // ContentPrefabPath each get their content.
            if (_alreadyLoading.Contains(tappableData)) return;
            _alreadyLoading.Add(tappableData);
            if (Application.isPlaying)
            {
                // The address embeds the story type, so each story keeps its own folder of
                // tappable prefabs under the same relative path.
                Addressables.LoadAssetAsync<GameObject>($"Assets/Prefabs/Tappable/{gameStoryType}/{tappableData.ContentPrefabPath}.prefab").Completed += handle =>
                {
                    GameObject prefab = handle.Result;
                    if (prefab == null)
                    {
                        Debug.LogError($"Tappable not found at Runtime: 'Assets/Prefabs/Tappable/{gameStoryType}/{tappableData.ContentPrefabPath}.prefab'");
                        // On failure the data is unmarked so a later Init may retry the load.
                        _alreadyLoading.Remove(tappableData);
                        return;
                    }
                    contentInstance = Instantiate(prefab, transform);
                    FinishInit();
                };
            }
        }

        /// <summary>
        /// Order matters: SetPosition and SetupButtons need contentRt and contentInstance, and
        /// SetState needs myButton to exist for SetTapEnabled to reach it.
        /// </summary>
        private void FinishInit()
        {
            anim = contentInstance.GetComponent<Animator>();
            contentRt = contentInstance.GetComponent<RectTransform>();
            if (contentRt == null)
            {
                Debug.LogWarning(tappableData.Name + " is missing a RectTransform. Ammend the prefab");
            }
            else
            {
                contentScript = contentInstance.GetComponent<TappableContentScript>();
                contentScript.container = this;
            }
            // Position does not work in prefab
            SetPosition();
            // Setup buttons to the content
            SetupButtons();
            SetState(tappableData.state);

            parentRect = transform.parent.GetComponent<RectTransform>();
            Image parentImage = parentRect.parent.GetComponent<Image>();
            if (parentImage == null || parentImage.sprite == null)
            {
                Debug.Log("The tappable " + tappableData.Name + " is on a layer with no image");
            }
            else
            {
                // On a layer with an image the container hangs from the bottom centre, the origin
                // that SetPosition offsets from.
                containerRt.anchorMin = new Vector2(.5f, .0f);
                containerRt.anchorMax = new Vector2(.5f, .0f);
            }

            OnResize();
            // Reset again after the forced resize so the next LateUpdate recomputes once the
            // layout has settled.
            lastScreenSize = Vector2.zero;

            // The data is released from the loading guard only after the content is fully set up.
            _alreadyLoading.Remove(tappableData);
        }
        #endregion

        #region Public Area

        /// <summary>
        /// Without an Animator, visibility is the only feedback: content shows only in Ready and
        /// hides in NotAvailable and Tapped.
        /// </summary>
        public void SetState(TappableStateType _state)
        {
            tappableData.state = _state;
            switch (tappableData.state)
            {
                case TappableStateType.NotAvailable:
                    SetTapEnabled(false);
                    if (anim != null)
                    {
                        anim.SetBool(_available, false);
                        anim.SetBool(_tapped, false);
                    }
                    else contentInstance.SetActive(false);
                    animationWaitFinished = false;
                    break;

                case TappableStateType.Ready:
                    SetTapEnabled(true);
                    if (anim != null)
                    {
                        anim.SetBool(_available, true);
                        anim.SetBool(_tapped, false);
                    }
                    else contentInstance.SetActive(true);
                    animationWaitFinished = false;
                    break;

                case TappableStateType.Tapped:
                    SetTapEnabled(false);
                    animationWaitFinished = false;
                    if (anim != null)
                    {
                        anim.SetBool(_available, true);
                        anim.SetBool(_tapped, true);
                    }
                    else contentInstance.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        public void RegisterOnTapAction(TapDelegate _onTapAction)
        {
            onTapAction += _onTapAction;
        }

        public void UnRegisterOnTapAction(TapDelegate _onTapAction)
        {
            onTapAction -= _onTapAction;
        }

        public void SetTapEnabled(bool _tappingEnabled)
        {
            tappingEnabled = _tappingEnabled;
            if (myButton != null)
            {
                myButton.enabled = tappingEnabled;
            }
        }

        /// <summary>
        /// Tapped
        /// </summary>
        public void OnTapped()
        {
            // ReSharper disable once MergeIntoPattern
            if (LocationController.Instance != null && LocationController.Instance.BackgroundTransition.inTransition == true) return;
            // Taps are ignored while any overlay controller is open, so a tap cannot pass through
            // a map, postcard, newspaper, journal or pause menu.
            if (MapController.myState != ControllerStates.Closed) return;
            if (PostcardController.myState != ControllerStates.Closed) return;
            if (NewspaperController.myState != ControllerStates.Closed) return;
            if (JournalPresenter.myState != ControllerStates.Closed) return;
            if (PauseMenuScript.myState != ControllerStates.Closed) return;

            // ATappableIsPlaying makes one tap sequence run at a time across all tappables.
            if (tappingEnabled && !ATappableIsPlaying)
            {
                StartCoroutine(OnTappedCoroutine());
            }

            // This runs on every tap that passes the overlay checks, even when tapping is disabled
            // or another tappable is playing.
            DealWithKotmInterlakenSeaplane();
        }

        internal void OnAnimationReadyForPostcardTrigger()
        {
            animationWaitFinished = true;
        }
        #endregion

        #region Private Methods - attached to chstacheAudioSource
        /// <summary>
        /// SetPosition uses the position to offset the tappable from (0,0) hanging off the mid-bottom of the screen
        /// </summary>
        private void SetPosition()
        {
            Vector2 temp = new Vector2();
            temp.Set(tappableData.PositionX, tappableData.PositionY);
            // Scale is overridden only when ShouldScale is set; otherwise the prefab's own scale
            // stays.
            contentRt.localScale = tappableData.ShouldScale ? tappableData.Scale : contentRt.localScale;
            contentRt.anchoredPosition = temp;
        }

        /// <summary>
        /// SetupButtons create a button which doubles a hit-area
        /// </summary>
        private void SetupButtons()
        {
            if (tappableData != null)
            {
                // Non-tappable content gets no button, so myButton stays null and SetTapEnabled
                // only stores the flag.
                if (!tappableData.canTap) return;
            }

            // try and find a button component or create one
            myButton = GetComponentInChildren<Button>();
            if (myButton == null)
            {
                myButton = contentInstance.AddComponent<Button>();
                var taptic = contentInstance.AddComponent<TapticButton>();

                taptic.feedback = TapticButton.Feedback.ImpactMedium;
            }

            myButton.onClick.AddListener(OnTapped);
        }
        #endregion

        #region Unity Functions

        void Start()
        {
            _camera = Camera.main;
            // Each new tappable clears the global playing flag, so a scene reload cannot stay
            // locked from an unfinished earlier tap.
            ATappableIsPlaying = false;
            parentRect = transform.parent.GetComponent<RectTransform>();
            Image parentImage = parentRect.parent.GetComponent<Image>();
            containerRt = GetComponent<RectTransform>();
            // A missing parent image or sprite makes this throw and leaves the container offsets
            // untouched; the empty catch swallows that.
            try
            {
                Sprite sprite = parentImage.sprite;
                // The container spans the sprite's pixel size centred on its anchor; a 2048x1024
                // sprite gives offsets of -1024,-512 and 1024,512.
                containerRt.offsetMin = sprite.rect.size * -0.5f;
                containerRt.offsetMax = sprite.rect.size * 0.5f;
            }
            catch { }

            containerScaleVector = Vector3.one;
        }

        private void LateUpdate()
        {
            // OnResize returns early unless the camera pixel size changed, so running it every
            // frame is cheap.
            OnResize();
            if (waitingForPostcardToClose)
            {
                // Once the postcard reports complete, the tappable is retired to NotAvailable.
                if (PostcardController.Instance != null && PostcardController.Instance.complete)
                {
                    waitingForPostcardToClose = false;
                    SetState(TappableStateType.NotAvailable);
                }
            }
        }
        #endregion

        /// <summary>
        /// Positions the container at the canvas edge named by the anchor; centre anchors leave
        /// that axis at 0.
        /// </summary>
        private void OnResize(bool force = false)
        {
            if (tappableData == null) return;
            if (force == false)
            {
                // Without a camera nothing is repositioned unless forced.
                if (_camera == null || ((Mathf.Approximately(lastScreenSize.x, _camera.pixelWidth) && Mathf.Approximately(lastScreenSize.y, _camera.pixelHeight)))) return;
            }

            // IMPORTANT NOTE
            // Sticking a tappale into the middle of a heirachy of objects will make it's raycast unreliable unless you move it outside the box

            lastScreenSize.x = _camera.pixelWidth;
            lastScreenSize.y = _camera.pixelHeight;

            tempVector2 = Vector2.zero;

            RectTransform parentCanvasRect = parentRect.root.GetComponent<RectTransform>();
            Vector2 parentSize = parentCanvasRect.sizeDelta;

            // we have to get the scale of the canvas divided by the size
            Vector2 parentCanvasScale = new Vector2(parentSize.x / 1920.0f, parentSize.y / 1080.0f);

            // its a hack but we test to see for a scale of zero to avoid a divide by zero error.
            Vector3 parentScale = parentRect.localScale;
            parentCanvasScale.x *= parentScale.x;
            parentCanvasScale.y *= parentScale.y;

            // The guard below reads localScale while the other anchors read lossyScale; both skip
            // a near-zero scale so the division stays finite.
            if (tappableData.anchor == Anchors.TL || tappableData.anchor == Anchors.ML || tappableData.anchor == Anchors.BL)
            {
                // calculate the left edge of the Tappable
                if (parentRect.localScale.x > 0.01f) tempVector2.x = (-(parentCanvasRect.sizeDelta.x / 2) / parentCanvasScale.x);
            }
            else if (tappableData.anchor == Anchors.TR || tappableData.anchor == Anchors.MR || tappableData.anchor == Anchors.BR)
            {
                // calculate the right edge of the Tappable
                if (parentRect.lossyScale.x > 0.01f) tempVector2.x = parentCanvasRect.sizeDelta.x / 2 / parentCanvasScale.x;
            }

            // calculate the top edge of the Tappable
            if (tappableData.anchor == Anchors.TL || tappableData.anchor == Anchors.TC || tappableData.anchor == Anchors.TR)
            {
                if (parentRect.lossyScale.y > 0.01f) tempVector2.y = parentCanvasRect.sizeDelta.y / 2 / parentCanvasScale.y;
            }
            else if (tappableData.anchor == Anchors.BL || tappableData.anchor == Anchors.BC || tappableData.anchor == Anchors.BR)
            {
                if (parentRect.lossyScale.y > 0.01f) tempVector2.y = (-(parentCanvasRect.sizeDelta.y / 2) / parentCanvasScale.y);
            }

            containerRt.anchoredPosition = tempVector2;
        }

        internal static TappableScript GetFromName(string Name)
        {
            if (TappableScriptsList == null) return null;
            return TappableScriptsList.FirstOrDefault(x => x.tappableData.Name == Name);
        }
        internal static TappableScript GetBGFromName(string Name)
        {
            if (TappableScriptsBackgroundList == null) return null;
            return TappableScriptsBackgroundList.FirstOrDefault(x => x.tappableData.Name == Name);
        }

        internal static TappableScript GetFromData(Tappable tappableData)
        {
            if (TappableScriptsList == null) return null;
            return TappableScriptsList.FirstOrDefault(x => x.tappableData == tappableData);
        }

        internal static void DestroyAll()
        {
            if (TappableScriptsList == null) return;
            // Iterating backwards lets OnDestroy remove entries without skipping any; Destroy is
            // deferred, so Clear empties the lists at once.
            int i = TappableScriptsList.Count;
            while (--i >= 0)
            {
                Destroy(TappableScriptsList[i].gameObject);
            }
            TappableScriptsList.Clear();
            int b = TappableScriptsBackgroundList.Count;
            while (--b >= 0)
            {
                Destroy(TappableScriptsBackgroundList[b].gameObject);
            }
            TappableScriptsBackgroundList.Clear();
            if (_currentHandles.Any())
            {
                foreach (AsyncOperationHandle<GameObject> _currentHandle in _currentHandles)
                {
                    Addressables.ReleaseInstance(_currentHandle);
                }
                _currentHandles.Clear();
            }
        }

        // ReSharper disable once InconsistentNaming
        private void DealWithKotmInterlakenSeaplane()
        {
            // This only applies on the 9Interlaken location, to a tappable with the seaplane's
            // Animator.
            if (LocationController.Instance.CurrentLocation.InkVarName != "9Interlaken") return;
            if(anim != null && anim.runtimeAnimatorController.name == "SeaplaneAnimator")
            {
                PostcardController.SeaplaneWasTapped = true;
            }
        }
    }
}
