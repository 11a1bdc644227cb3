/*
 * A ScrollRect subclass that keeps a vertical list of stamps snapped to 238-unit slots: content y
 * of 0 selects the last stamp, and each 238 units downward selects one earlier. LateUpdate does
 * most of the work. It derives the selected index from the content position, then runs an intro or
 * outro ease, lerps toward the target slot set by Next, Prev, SelectByStamp or
 * JumpToSelectedByStampIndex, or leaves the content to the user's drag. It also stretches the
 * content on overscroll, restacks the stamps and fades the highlight. On drag end, a flick is
 * projected from the recent positions in motionStore to choose a slot. When the selection changes,
 * button listeners are rewired so only the current stamp confirms through OnStampChosenDelegate,
 * and SetupContainerHeights sizes both rects to 238 units per stamp, a height that LateUpdate's
 * compaction and highlight math reads.
 */
using System;
using System.Collections.Generic;
using Core.Arch;
using Core.Objects.Scripts;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Vertical carousel of stamps that snaps to the selected stamp.
/// Stamps are stacked under the content object each frame.
/// </summary>
public class StampCarousel : ScrollRect
{
    /// <summary>
    /// Lerp rate per second used by the slot snap in LateUpdate; every navigation call resets
    /// snapSpeed to this value.
    /// </summary>
    private const float SnapSpeedSingle = 20f;

    float snapSpeed = SnapSpeedSingle;
    /// <summary>
    /// Overscroll limit in content units: past it the content is stretched, and during a user drag
    /// it is pinned there.
    /// </summary>
    float maxClampDrag = 114.24f;
    /// <summary>
    /// Highlight blend, where 0 is the full on color and 1 the faded off color; it moves toward its
    /// target at 10 per second.
    /// </summary>
    float easedHighlightAmount = 1f;

    /// <summary>
    /// While true, presses and GetSelectedStamp are ignored; PlayIntro sets it to false.
    /// </summary>
    public bool disableClicks = true;
    float selectionZoneY = 0;

    public List<StampScript> myStamps = new List<StampScript>();

    /// <summary>
    /// Set only between an unlocked OnBeginDrag and OnEndDrag; LateUpdate does not snap while it is
    /// true.
    /// </summary>
    private bool isDragging;
    private Vector2 tempVector2;
    private Vector3 tempContentScale;
    public RectTransform rectTran;

    /// <summary>
    /// Derived each frame from content y and may fall outside the list range, so every read checks
    /// bounds first.
    /// </summary>
    private int _currentSelected = 0;
    /// <summary>
    /// Index from the previous frame, compared to detect a selection change; setting it to -1
    /// forces the change handling to run again.
    /// </summary>
    private int _previousSelected = 0;
    private int _targetSelected = 0;
    public event Action OnStampCarouselInteracted = null;

    public Image highlightImage;

    public delegate void StampSelectionChanged(StampScript stampScript);
    public delegate bool StampSelectionChosen(StampScript stampScript);

    public Color highlightOnMarkColor;
    public Color highlightOffMarkColor;

    /// <summary>
    /// True only while an unlocked drag is in progress, so the overscroll limits pin the content
    /// only during user drags.
    /// </summary>
    private bool clampToScrollRange = false;
    /// <summary>
    /// Set by the navigation calls and cleared by LateUpdate once the derived index equals
    /// _targetSelected.
    /// </summary>
    private bool autoMovingToSelection = false;
    /// <summary>
    /// True during an intro or outro ease; it blocks presses, selection callbacks and the highlight
    /// until the ease ends.
    /// </summary>
    private bool tweenIntoPosition = false;
    private Ease easeType = Ease.OutElastic;
    private float easeTimeLength = 1f;
    private float easeCurrentTime = 0f;
    private float easeStartValue = 0f;
    private float easeEndValue = 0f;

    public bool pause;

    public StampSelectionChanged OnStampSelectionChangedDelegate;
    public StampSelectionChosen OnStampChosenDelegate;
    /// <summary>
    /// While set, drags are ignored and Next and Prev return early; the intro and outro set it, and
    /// the end of the ease clears it.
    /// </summary>
    [HideInInspector] public bool scrollLocked;

    #region Public Functions
    public bool IsTweening() => tweenIntoPosition;

    protected override void Awake()
    {
        base.Awake();
        rectTran = GetComponent<RectTransform>();

        // The highlight must be a direct child with this name; its authored color becomes the on
        // color, and the off color keeps the same RGB at a quarter of the alpha.
        var t = transform.Find("CarouselHighlight");
        if (t != null)
        {
            highlightImage = t.GetComponent<Image>();
            highlightOnMarkColor = highlightImage.color;
            highlightOffMarkColor = highlightOnMarkColor;
            highlightOffMarkColor.a = highlightOnMarkColor.a * 0.25f;
        }
        else
        {
            Debug.LogError("No gameobject call CarouselHighlight found in the stamp carousel");
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // Skipping the base call keeps a locked carousel's content from following the pointer.
        if (scrollLocked)
        {
            return;
        }

        base.OnDrag(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (scrollLocked)
        {
            return;
        }

        base.OnBeginDrag(eventData);
        isDragging = true;

        OnStampCarouselInteracted?.Invoke();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // isDragging is cleared even when locked, so LateUpdate resumes snapping.
        base.OnEndDrag(eventData);
        isDragging = false;

        snapSpeed = SnapSpeedSingle;
        if (scrollLocked)
        {
            return;
        }

        autoMovingToSelection = false;
        // Flick projection: the average per-frame movement over the last three frames, divided by
        // deltaTime, gives units per second, and 0.175 of that is added to the current y. For
        // example, 10 units per frame at deltaTime 0.02 gives 500, so the target lies 87.5 units
        // further on, and the nearest slot to that point is chosen.
        float avrg = GetAverageFromPositionStore() / Time.deltaTime;

        avrg *= 175f / 1000f;

        tempVector2 = content.anchoredPosition;
        tempVector2.y += avrg;

        // Converts y to an index: with 5 stamps, y of -476 rounds to slot -2, which gives index 2;
        // JumpToSelectedByStampIndex clamps any result that falls out of range.
        var toSelect = (Mathf.RoundToInt(tempVector2.y / 238f)) + (myStamps.Count - 1);
        if (_currentSelected != toSelect)
        {
            JumpToSelectedByStampIndex(toSelect);
        }
    }

    /// <summary>
    /// Confirms the current stamp only when clicks are enabled, a chooser is assigned and the index
    /// is in range; the ConfirmStamp global event fires before the chooser is called.
    /// </summary>
    public void OnStampPressed()
    {
        if (!disableClicks)
        {
            if (OnStampChosenDelegate != null)
            {
                if (_currentSelected >= 0 && _currentSelected < myStamps.Count)
                {
                    Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.ConfirmStamp);
                    OnStampChosenDelegate(myStamps[_currentSelected]);
                    OnStampCarouselInteracted?.Invoke();
                }
            }
        }
    }

    public void RequestOnStampPressed()
    {
        // Presses are dropped while the carousel is moving, paused or easing, so a confirm cannot
        // land on a stamp that is about to change.
        if (!(autoMovingToSelection || pause || tweenIntoPosition))
        {
            OnStampPressed();
        }
    }

    public StampScript GetSelectedStamp()
    {
        // Returns null during an intro or outro, while clicks are disabled, or when the derived
        // index lies outside the list.
        if (!disableClicks && _currentSelected >= 0 && _currentSelected < myStamps.Count && !tweenIntoPosition)
        {
            return myStamps[_currentSelected];
        }

        return null;
    }

    /// <summary>
    /// AddStamp and the selection-change handling wire this to every stamp that is not current, so
    /// clicking such a stamp scrolls to it instead of confirming it.
    /// </summary>
    public void OnUnselectedStampPressed(StampScript stampScriptClicked)
    {
        if (!disableClicks)
        {
            SelectByStamp(stampScriptClicked);
        }
    }

    public void Next()
    {
        if (autoMovingToSelection || scrollLocked)
        {
            return;
        }

        // The target is clamped to the last stamp; at the end of the list this gives no move, so
        // LateUpdate clears the flag on its next frame.
        autoMovingToSelection = true;
        _targetSelected = Mathf.Min(_currentSelected + 1, myStamps.Count - 1);
        snapSpeed = SnapSpeedSingle;

        // At the last stamp nothing further can be selected, so the content is nudged up by one
        // frame's fraction of 75 units and the snap in LateUpdate pulls it back, giving a bump
        // instead of the SelectStamp event.
        if (_currentSelected == myStamps.Count - 1)
        {
            float posY = Mathf.Lerp(content.position.y, content.position.y + 75, Time.deltaTime * snapSpeed);
            content.position = (new Vector2(content.position.x, posY));
        }
        else
        {
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.SelectStamp);
        }
    }

    public void Prev()
    {
        if (autoMovingToSelection || scrollLocked)
        {
            return;
        }

        autoMovingToSelection = true;
        // Mirrors Next: the target is clamped to index 0 and, when already there, the content is
        // nudged down instead of raising SelectStamp.
        _targetSelected = Mathf.Max(0, _currentSelected - 1);
        snapSpeed = SnapSpeedSingle;

        if (_currentSelected == 0)
        {
            float posY = Mathf.Lerp(content.position.y, content.position.y - 75, Time.deltaTime * snapSpeed);
            content.position = (new Vector2(content.position.x, posY));
        }
        else
        {
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.SelectStamp);
        }
    }

    public void SelectByStamp(StampScript stampToSelect)
    {
        Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.SelectStamp);
        // Only the target changes here; LateUpdate lerps toward that slot while still deriving the
        // current index from position, so the selection callbacks fire for each slot passed on the
        // way.
        autoMovingToSelection = true;
        _targetSelected = myStamps.IndexOf(stampToSelect);
        snapSpeed = SnapSpeedSingle;
    }

    public void JumpToSelectedByStampIndex(int index)
    {
        // Clamps the index into the range 0 to Count-1; with an empty list both bounds collapse to
        // 0.
        index = Mathf.Max(Mathf.Min(index, myStamps.Count - 1), 0);
        autoMovingToSelection = true;
        _targetSelected = index;
        _currentSelected = index;
        snapSpeed = SnapSpeedSingle;
    }

    public void PlayIntro()
    {
        // The content starts 8 slots above the top (y = 8 × 238 = 1904) and eases back to 0 with
        // an OutBack overshoot over 0.6 seconds, landing on the last stamp.
        tempVector2 = content.anchoredPosition;
        int startInt = 8;
        _currentSelected = startInt + myStamps.Count - 1;
        tempVector2.y = startInt * 238f;
        SetContentAnchoredPosition(tempVector2);

        _currentSelected = _targetSelected = myStamps.Count - 1;
        StartEase(tempVector2.y, 0, 0.6f, Ease.OutBack);
        snapSpeed = SnapSpeedSingle;

        // Scrolling stays locked until LateUpdate finishes the ease; clicks are enabled at once,
        // but RequestOnStampPressed and GetSelectedStamp still refuse them while the ease runs.
        scrollLocked = true;
        disableClicks = false;
    }

    /// <summary>
    /// Starting an ease cancels any auto-move and restarts the clock; LateUpdate reads these fields
    /// every frame until easeCurrentTime reaches easeTimeLength.
    /// </summary>
    private void StartEase(float _easeStartValue, float _easeEndValue, float _easeTime, Ease _easeType)
    {
        easeStartValue = _easeStartValue;
        easeEndValue = _easeEndValue;
        easeTimeLength = _easeTime;
        easeCurrentTime = 0;
        easeType = _easeType;
        autoMovingToSelection = false;
        tweenIntoPosition = true;
    }

    public void PlayOutro()
    {
        tempVector2 = content.anchoredPosition;
        _currentSelected = -18 + myStamps.Count - 1;
        // Eases from the current position down to y = -1428 over one second with InQuad, with
        // scrolling locked until the ease finishes.
        StartEase(tempVector2.y, -14.28f * 100, 1, Ease.InQuad);
        snapSpeed = SnapSpeedSingle;

        scrollLocked = true;
    }
    #endregion

    /// <summary>
    /// Shifts the history one place toward the end and drops the oldest value, so index 0 always
    /// holds the newest y.
    /// </summary>
    private void StorePositionInMotionStore(float currentY)
    {
        int i = motionStore.Length;
        while (--i > 0)
        {
            motionStore[i] = motionStore[i - 1];
        }

        motionStore[0] = currentY;
    }

    /// <summary>
    /// The sum of consecutive differences reduces to newest minus oldest (store[0] - store[3]),
    /// divided by 3: the mean per-frame change over the last three frames. For example, stored
    /// values 30, 20, 10, 0 give 10.
    /// </summary>
    private float GetAverageFromPositionStore()
    {
        float total = 0;
        int i = motionStore.Length - 1;
        while (--i >= 0)
        {
            total += motionStore[i] - motionStore[i + 1];
        }

        return total / (motionStore.Length - 1);
    }

    /// <summary>
    /// Holds the last four content y values, newest first; it is filled on every LateUpdate while
    /// the list is non-empty.
    /// </summary>
    float[] motionStore = new float[4];

    protected override void LateUpdate()
    {
        // With no stamps, the highlight is hidden and ScrollRect's own LateUpdate is skipped for
        // that frame.
        if (myStamps.Count == 0)
        {
            highlightImage.color = Color.clear;
            return;
        }

        tempVector2 = content.anchoredPosition;
        StorePositionInMotionStore(tempVector2.y);

        int snapPosition = Mathf.RoundToInt(tempVector2.y / 238f);

        // Slot to index: y = 0 is the last stamp, and each 238 units down is one stamp earlier;
        // the result can be out of range while overscrolled or easing.
        _currentSelected = snapPosition + (myStamps.Count - 1);
        // Snapping runs whenever the user is not dragging, and always while locked, because a
        // locked drag never moves the content.
        if (!isDragging || scrollLocked)
        {
            if (myStamps.Count > 0)
            {
                if (autoMovingToSelection)
                {
                    // Shifting the snap slot by the index gap aims the lerp straight at the target
                    // slot; a gap of zero ends the auto-move.
                    int move = _targetSelected - _currentSelected;
                    snapPosition += move;

                    if (move == 0)
                    {
                        autoMovingToSelection = false;
                    }
                }

                if (tweenIntoPosition) // Ease
                {
                    if (!pause)
                    {
                        easeCurrentTime += Time.deltaTime;
                    }

                    // At the end, the time is clamped so the last eased value lands exactly on
                    // easeEndValue, scrolling unlocks, and _previousSelected = -1 makes the
                    // selection handling below run in this same frame.
                    if (easeCurrentTime >= easeTimeLength)
                    {
                        easeCurrentTime = easeTimeLength;
                        tweenIntoPosition = false;
                        // reset the selection
                        _previousSelected = -1;
                        scrollLocked = false;
                    }

                    // The 1.2 is passed as the overshoot amount for back and elastic eases.
                    tempVector2.y = DOVirtual.EasedValue(easeStartValue, easeEndValue, easeCurrentTime / easeTimeLength, easeType, 1.2f);
                }

                //lerps to position
                else
                {
                    // Frame-rate dependent smoothing: at 60 fps each frame covers about 20/60 ≈
                    // 0.33 of the remaining distance.
                    tempVector2.y = Mathf.Lerp(tempVector2.y, snapPosition * 238f, Time.deltaTime * snapSpeed);
                }

                SetContentAnchoredPosition(tempVector2);
                clampToScrollRange = false;
            }
        }
        else
        {
            //I'm not sure if clamping is appropriate in this system
            clampToScrollRange = true;
        }

        // Overscroll stretch: the y scale grows by up to 0.25 / Count as the excess above
        // maxClampDrag approaches maxClampDrag, and the x scale shrinks by a fifth of that growth.
        // With 4 stamps and y = 171.36 (an excess of 57.12, half the limit), the y scale is
        // 1.03125 and the x scale 0.99375.
        if (tempVector2.y > maxClampDrag)
        {
            tempContentScale = content.localScale;
            tempContentScale.y = 1 + ((0.25f / myStamps.Count) * (Mathf.Min(tempVector2.y - maxClampDrag, maxClampDrag) / maxClampDrag));
            tempContentScale.x = 1 - ((tempContentScale.y - 1) * 0.2f);

            content.localScale = tempContentScale;

            // During a drag, y is pinned at the limit and the last stamp is forced to be current.
            if (clampToScrollRange)
            {
                tempVector2.y = maxClampDrag;
                content.anchoredPosition = tempVector2;
                //since were destorying our snap position setting it to 0
                snapPosition = 0;
                _currentSelected = myStamps.Count - 1;
            }
        }
        else if (clampToScrollRange && tempVector2.y < ((myStamps.Count - 1) * -238f) - maxClampDrag)
        {
            // When the content sits more than maxClampDrag below the first slot, a user drag is
            // pinned there and any stretch is removed; this side does not stretch.
            tempVector2.y = ((myStamps.Count - 1) * -238f) - maxClampDrag;
            content.anchoredPosition = tempVector2;
            snapPosition = Mathf.RoundToInt(tempVector2.y / 238f);

            _currentSelected = snapPosition + (myStamps.Count - 1);
            tempContentScale = Vector3.one;
            content.localScale = tempContentScale;
        }
        else if (!isDragging)
        {
            // After a drag, any leftover stretch shrinks back toward 1 at 10 units per second; x
            // follows, but only while y is still above the threshold.
            tempContentScale = content.localScale;

            if (tempContentScale.y > 1.001f)
            {
                tempContentScale.y = Mathf.MoveTowards(tempContentScale.y, 1, Time.deltaTime * 10);
                tempContentScale.x = Mathf.MoveTowards(tempContentScale.x, 1, Time.deltaTime * 10);

                content.localScale = tempContentScale;
            }
        }

        // Selection changes are handled only outside eases and only when
        // OnStampSelectionChangedDelegate is set; otherwise the button listeners stay as they
        // were.
        if (_currentSelected != _previousSelected && !tweenIntoPosition)
        {
            if (_currentSelected >= 0 && _currentSelected < myStamps.Count)
            {
                if (OnStampSelectionChangedDelegate != null)
                {
                    if (_previousSelected >= 0 && _previousSelected < myStamps.Count)
                    {
                        // The stamp that stops being current goes back to selecting itself on
                        // click, and SelectStamp is raised only when there was a valid previous
                        // stamp, so the first selection after an ease raises no event.
                        StampScript previousStampScript = myStamps[_previousSelected];
                        previousStampScript.StampImageButton.onClick.RemoveAllListeners();
                        previousStampScript.StampImageButton.onClick.AddListener(() => { OnUnselectedStampPressed(previousStampScript); });

                        Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.SelectStamp);
                    }

                    StampScript stampScript = myStamps[_currentSelected];

                    // RemoveAllListeners before adding keeps a single handler on each button as
                    // stamps move in and out of the current slot.
                    stampScript.StampImageButton.onClick.RemoveAllListeners();
                    stampScript.StampImageButton.onClick.AddListener(OnStampPressed);
                    stampScript.StampImageButton.enabled = true;
                    
                    OnStampSelectionChangedDelegate(myStamps[_currentSelected]);
                }
            }
        }


        #region position of all stamps
        float stampY = 0;
        // posY is the content y plus this rect's height; SetupContainerHeights sets that height to
        // 238 per stamp.
        float posY = tempVector2.y + rectTran.sizeDelta.y;
        for (int i = 0; i < myStamps.Count; i++)
        {
            myStamps[i].SetHighlight(i == _currentSelected);
            
            // Parity counts from the end of the list, so the last stamp is always odd whatever the
            // Count.
            myStamps[i].isOdd = ((myStamps.Count - i) % 2 == 1);

            //stamps
            myStamps[i].SetCompactAmount(Mathf.Clamp01((myStamps[i].rectTran.anchoredPosition.y + posY) / 238f));

            // Stamps stack downward from 0, each placed below the previous one by that stamp's own
            // height.
            tempVector2 = myStamps[i].rectTran.anchoredPosition;
            tempVector2.y = stampY;
            stampY -= myStamps[i].rectTran.sizeDelta.y;
            myStamps[i].rectTran.anchoredPosition = tempVector2;
        }
        #endregion
        
        
        #region position of highlight image
        // Highlight strength follows slot alignment. For example, posY = 476 gives (595 % 238) =
        // 119, which yields 0 and the full on color, while posY = 595 gives 0, then |0 - 0.5| × 4
        // clamped to 1, the off color.
        float sp = Mathf.Abs(((posY + 119) % 238) / 238 - 0.5f);
        sp = Mathf.Clamp01(sp * 4);

        bool disableHighlight = false;

        // During eases, pauses or an out-of-range index, the target is forced to 1, so the eased
        // amount starts from the faded end when the highlight returns.
        if (tweenIntoPosition || _currentSelected < 0 || pause || _currentSelected >= myStamps.Count || myStamps.Count == 0)
        {
            sp = 1;
            disableHighlight = true;
        }

        easedHighlightAmount = Mathf.MoveTowards(easedHighlightAmount, sp, Time.deltaTime * 10);

        if (disableHighlight)
        {
            highlightImage.color = Color.clear;
        }
        else
        {
            highlightImage.color = Color.Lerp(highlightOnMarkColor, highlightOffMarkColor, easedHighlightAmount);
        }
        #endregion

        // Stored after the callbacks, so the next frame compares against this frame's index.
        _previousSelected = _currentSelected;

        // The base ScrollRect update runs after the position writes above.
        base.LateUpdate();
    }

    /// <summary>
    /// Walks the list backwards and destroys only active stamp objects, but the list is emptied in
    /// every case.
    /// </summary>
    internal void ClearCurrentStamps()
    {
        int i = myStamps.Count;
        while (--i >= 0)
        {
            if (myStamps[i].gameObject.activeSelf)
            {
                Destroy(myStamps[i].gameObject);
            }
        }

        myStamps.Clear();
    }

    internal void AddStamp(StampScript stampScript)
    {
        // A new stamp starts as not current, so a click selects it; LateUpdate rewires the button
        // once the stamp becomes current.
        stampScript.StampImageButton.enabled = true;

        stampScript.StampImageButton.onClick.RemoveAllListeners();
        stampScript.StampImageButton.onClick.AddListener(() => { OnUnselectedStampPressed(stampScript); });

        myStamps.Add(stampScript);
        stampScript.gameObject.SetActive(true);
    }

    internal void SetupContainerHeights()
    {
        // For example, 5 stamps give 1190 units; this rect and the content get the same height.
        float containerHeight = 238 * myStamps.Count;

        tempVector2 = rectTran.sizeDelta;
        tempVector2.y = containerHeight;

        rectTran.sizeDelta = tempVector2;

        content.sizeDelta = tempVector2;
    }
}
