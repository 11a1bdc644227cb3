/*
 * Lays out a row of report owners and their items from the current field report data, then runs a
 * timed sweep in which a magnifying glass visits each item and raises events.
 * PopulateFromDataModel must run first. It instantiates owner and item visuals into three
 * containers and records them left to right in one shared list, with null entries as gaps, then
 * spaces and centers them. BeginSweepOverItems then walks that same list as a coroutine, waiting
 * on the glass's arrived flag. The container an item sits in decides whether it counts as found,
 * missed or neither.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Arch.Models;
using Core.Objects.Classes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FieldReportCurrentHandScript : MonoBehaviour
{
    /// <summary>
    /// Only DebugFill uses this, and it overwrites the footprint count there before adding the
    /// route to the report.
    /// </summary>
    public Route debugRoute;

    /// <summary>
    /// footprintSprite is also the marker IsRectAFootprint tests for, so items are classified by
    /// the sprite that CreateItems assigned.
    /// </summary>
    public Sprite footprintSprite,
        diversionsSprite,
        postcardSprite,
        mapSprite;

    public GameObject ownerResource;
    public GameObject itemResource;

    private RectTransform myRectTran;

    /// <summary>
    /// Items go into foundContainer or missedContainer by discovery, and owners into
    /// ownedContainer. The sweep tells found, missed and owner apart only by which of these is the
    /// parent.
    /// </summary>
    public RectTransform foundContainer, missedContainer, ownedContainer;
    public FieldReportMagnifyingGlassScript magnifyingGlass;

    public delegate void FieldReportEvent();
    /// <summary>
    /// Raised by the sweep: footprint or diversion for each found item, nothing-found for each
    /// missed footprint, and sweep-complete at the end, including when there is nothing to sweep.
    /// Each is null-checked, so unassigned ones are skipped.
    /// </summary>
    public FieldReportEvent
        OnFootprintFoundDelegate,
        OnDiversionFoundDelegate,
        OnNothingFoundDelegate,
        OnSweepCompleteDelegate;

    public GameObject EmptyHandGameObject;
    
    /// <summary>
    /// Entries in display order. Null entries are gap markers (one after each owner, two before
    /// every owner but the first) that take spacing but have no visual.
    /// </summary>
    private List<RectTransform> ownersAndItemsLeftToRight = new List<RectTransform>();
    /// <summary>
    /// Upper bound on the gap between entries; the layout shrinks it when the row would not fit.
    /// </summary>
    public float spacingNormal;

    void Awake()
    {
        // Cached for the row width that PopulateFromDataModel fits the entries into.
        myRectTran = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Expects PopulateFromDataModel to have filled the list; the sweep reads the list as it runs.
    /// </summary>
    public void BeginSweepOverItems()
    {
        StartCoroutine(SweepOverItemsRoutine());
    }

    private IEnumerator SweepOverItemsRoutine()
    {
        // Ensures an object tagged MainCamera exists, so Camera.main is non-null from here on.
        if (Camera.main == null)
        {
            GameObject cameraStub = new GameObject();
            Camera cameraComponent = cameraStub.AddComponent<Camera>();
            cameraStub.tag = "MainCamera";
            cameraComponent.clearFlags = CameraClearFlags.SolidColor;
        }

        yield return null;
        
        int ownerIndex = 0;
        
        // The delay loops below count down by frame time. Each wait ends on the first frame at or
        // past its length and follows the time scale.
        float delay = 0.25f;
        
        while (delay > 0f)
        {
            yield return null;
            delay -= Time.deltaTime;
        }

        // With no entries the sweep completes at once and shows the empty-hand object instead of
        // moving the glass.
        if (ownersAndItemsLeftToRight == null || ownersAndItemsLeftToRight.Count == 0)
        {
            if (OnSweepCompleteDelegate != null)
            {
                OnSweepCompleteDelegate.Invoke();
            }
            EmptyHandGameObject.SetActive(true);
            yield break;
        }

        do
        {
            // Null gap entries are skipped. Only index 0 (the first owner) and items are visited,
            // so later owners are passed over.
            RectTransform currentRect = ownersAndItemsLeftToRight[ownerIndex];

            if (currentRect != null)
            {
                if (ownerIndex == 0 || IsRectAnItem(currentRect))
                {
                    // Unfreezing first snaps the glass to its last target position and clears its
                    // velocity. Items then make it circle; the owner does not.
                    magnifyingGlass.SetFreeze(false);

                    magnifyingGlass.SetTarget(currentRect, IsRectAnItem(currentRect));

                    // arrived is set by the glass's LateUpdate once it is within half the target's
                    // width, so this wait spans frames.
                    while (!magnifyingGlass.arrived)
                    {
                        yield return null;
                    }
                    
                    // Found item: pause, shake for 0.3s, then hold still while the footprint or
                    // diversion event fires, and resume after 0.75s.
                    if (currentRect.parent == foundContainer)
                    {
                        delay = 0.5f;

                        while (delay > 0f)
                        {
                            yield return null;
                            delay -= Time.deltaTime;
                        }
                        
                        magnifyingGlass.SetSpotted(true);        
                        
                        delay = 0.3f;

                        while (delay > 0f)
                        {
                            yield return null;
                            delay -= Time.deltaTime;
                        }
                        
                        magnifyingGlass.SetSpotted(false);
                        magnifyingGlass.SetFreeze(true);

                        if (IsRectAFootprint(currentRect))
                        {
                            if (OnFootprintFoundDelegate != null)
                            {
                                OnFootprintFoundDelegate.Invoke();
                            }
                        }
                        else
                        {
                            if (OnDiversionFoundDelegate != null)
                            {
                                OnDiversionFoundDelegate.Invoke();
                            }
                        }
                        
                        delay = 0.75f;

                        while (delay > 0f)
                        {
                            yield return null;
                            delay -= Time.deltaTime;
                        }
                        
                        magnifyingGlass.SetFreeze(false);

                    }
                    else if (currentRect.parent == missedContainer)
                    {
                        // Missed item: only footprints raise the nothing-found event. Diversions
                        // pass silently, and both kinds fade.
                        if (IsRectAFootprint(currentRect))
                        {
                            if (OnNothingFoundDelegate != null)
                            {
                                OnNothingFoundDelegate.Invoke();
                            }
                        }

                        delay = 0.5f;

                        while (delay > 0f)
                        {
                            yield return null;
                            delay -= Time.deltaTime;
                        }
                        
                        // Stops the circling so the glass settles on the missed item before it
                        // fades.
                        magnifyingGlass.SetUndulate(false);
                        
                        delay = 0.5f;

                        while (delay > 0f)
                        {
                            yield return null;
                            delay -= Time.deltaTime;
                        }
                        
                        // Fades the item's image to 20% alpha over 0.25s with DOTween, without
                        // waiting for the fade to end.
                        currentRect.GetComponent<Image>().DOFade(0.2f, 0.25f);
                        
                    }
                    else
                    {
                        
                        
                        // Reached only for index 0, the first owner, which gets a plain 0.75s
                        // pause.
                        delay = 0.75f;

                        while (delay > 0f)
                        {
                            yield return null;
                            delay -= Time.deltaTime;
                        }
                    }
                    
                    
                }
            }

            ownerIndex++;

        } while (ownerIndex < ownersAndItemsLeftToRight.Count);

                    // After the last entry the glass flies back to the officer. Sweep-complete
                    // fires only once it has arrived.
                    magnifyingGlass.ReturnToOfficer();

            while (!magnifyingGlass.arrived)
            {
                yield return null;
            }

            if (OnSweepCompleteDelegate != null)
            {
                OnSweepCompleteDelegate.Invoke();
            }
    }

    private bool IsRectAnItem(RectTransform currentRect)
    {
        // Owners sit under ownedContainer, so this is false for them.
        return currentRect.parent == foundContainer || currentRect.parent == missedContainer;
    }

    private bool IsRectAFootprint(RectTransform rectToCheck)
    {
        // Compares the override sprite reference set in CreateItems, not the base sprite.
        return rectToCheck.GetComponent<Image>().overrideSprite == footprintSprite;
    }

    /// <summary>
    /// Adds two postcards and a route with two footprints to the current report; call it before
    /// PopulateFromDataModel to see them.
    /// </summary>
    public void DebugFill()
    {
        DataModel.Instance.currentFieldReportData.AddPostcard(0, 1, 0);
        DataModel.Instance.currentFieldReportData.AddPostcard(1, 1, 0);

        debugRoute.Data.footprints = 2;
        DataModel.Instance.currentFieldReportData.AddRoute(debugRoute);
    }

    public void PopulateFromDataModel()
    {
        // Cleared even when the report turns out empty, so the previous layout's list does not
        // survive.
        ownersAndItemsLeftToRight.Clear();

        // Count starts as the "no previous owner" value for the grouping check below.
        FieldReportItem.FieldReportOwnerTypes lastOwnerType = FieldReportItem.FieldReportOwnerTypes.Count;
        int maxOwnersOnScreen = 0;
        float maxOwnerHalfWidth = 0f;
        float maxChildWidth = 0f;

        // An empty report leaves the empty-hand object as it was; the sweep activates it later.
        if (DataModel.Instance.currentFieldReportData.reportItems.Count == 0)
        {
            return;
        }

        EmptyHandGameObject.SetActive(false);
        
        for (int index = 0; index < DataModel.Instance.currentFieldReportData.reportItems.Count; index++)
        {
            FieldReportItem fieldReportItem = DataModel.Instance.currentFieldReportData.reportItems[index];
            RectTransform itemRect;
            
            //CREATE OWNERS (AND SEPARATORS)
            if (lastOwnerType != fieldReportItem.owner)
            {
                // Counts owner groups. Groups follow consecutive runs, so an owner that reappears
                // after another one opens a new group.
                maxOwnersOnScreen++;
                
                if (lastOwnerType != FieldReportItem.FieldReportOwnerTypes.Count)
                {
                    // Two nulls form the wider gap between the previous group's last item and the
                    // next owner.
                    ownersAndItemsLeftToRight.Add(null);
                    ownersAndItemsLeftToRight.Add(null);
                }

                itemRect = CreateOwner(fieldReportItem.owner);
                // One null after each owner separates it from its first item.
                ownersAndItemsLeftToRight.Add(null);
                
                lastOwnerType = fieldReportItem.owner;
                
                // Holds the scaled full width of the most recent owner; the estimate below treats
                // each owner as this wide.
                maxOwnerHalfWidth = itemRect.rect.width * itemRect.localScale.x;
            }
            
            //CREATE CHILD
            itemRect = CreateItems(fieldReportItem);
            
            // Likewise, the most recent item's scaled width stands in for every item.
            maxChildWidth = itemRect.rect.width * itemRect.localScale.x;
        }
        
        // Estimated content width. For example, one owner 100 wide and two items 50 wide give 100
        // + 2*50 = 200.
        float childrenAndOwnerWidths = maxOwnersOnScreen * maxOwnerHalfWidth + DataModel.Instance.currentFieldReportData.reportItems.Count * maxChildWidth;

        float freeSpaceLeft = myRectTran.rect.width - childrenAndOwnerWidths;

        // Free space is shared over two gaps per owner plus one per item. With a 1000-wide row the
        // example gives (1000 - 200) / (2 + 2) = 200.
        float spacing = freeSpaceLeft / (maxOwnersOnScreen * 2 + DataModel.Instance.currentFieldReportData.reportItems.Count);
        
        // Capped by spacingNormal, for example 30. If the row is overfull the value goes negative
        // and entries overlap.
        float constrainedSpacing = Mathf.Min(spacingNormal, spacing);
        
        // Span between the first and last entry centers. It takes one spacing per neighbour gap,
        // the widths (half for the two ends), and one extra spacing per null. For [owner, null,
        // item, item] at spacing 30 this is 90 + 50 + 30 + 50 + 25 = 245.
        float totalFinalSizeOfAllItems = constrainedSpacing * (ownersAndItemsLeftToRight.Count - 1);
        
        for (int i = 0; i < ownersAndItemsLeftToRight.Count; i++)
        {
            RectTransform temp = ownersAndItemsLeftToRight[i];
            
            if (temp != null)
            {
                if (i == 0 || i == ownersAndItemsLeftToRight.Count - 1)
                {
                    totalFinalSizeOfAllItems += temp.rect.width * 0.5f * temp.localScale.x;
                }
                else
                {
                    totalFinalSizeOfAllItems += temp.rect.width * temp.localScale.x;
                }
            }
            else
            {
                totalFinalSizeOfAllItems += constrainedSpacing;
            }
        }
        

        // Walks from -span/2. Each step adds the previous entry's half width and the current
        // one's, then one spacing; a null adds two spacings. In the example the owner lands at
        // -122.5 and the items at 42.5 and 122.5, so the row is centered on zero.
        float xValue = -totalFinalSizeOfAllItems * 0.5f;
        RectTransform lastTransform = null;
        for (int i = 0; i < ownersAndItemsLeftToRight.Count; i++)
        {
            if (lastTransform != null)
            {
                xValue += lastTransform.rect.width * 0.5f * lastTransform.localScale.x;
            }

            RectTransform tempRect = ownersAndItemsLeftToRight[i];

            if (tempRect != null)
            {
                if (i != 0)
                {
                    xValue += tempRect.rect.width * 0.5f * tempRect.localScale.x;
                }

                // Only x is set; y becomes zero in the entry's own container.
                tempRect.anchoredPosition = Vector2.right * xValue;
                
                xValue += constrainedSpacing;
            }
            else
            {
                xValue += constrainedSpacing * 2;
            }

            // After a null this is null, so the next entry adds no previous half width; that half
            // was already added at the null's step.
            lastTransform = tempRect;
        }
        
    }

    /// <summary>
    /// The map sprite marks the route's items; for any other owner, the owner enum's numeric
    /// value is shown as text on a postcard.
    /// </summary>
    private RectTransform CreateOwner(FieldReportItem.FieldReportOwnerTypes owner)
    {
        Debug.Log("Creating owner");
        // Keeps the prefab's local placement under ownedContainer. The caller adds the null gap
        // after this owner.
        GameObject tempGameObject = GameObject.Instantiate(ownerResource, ownedContainer, false);
        RectTransform tempRect = tempGameObject.GetComponent<RectTransform>();
        Image tempImage = tempGameObject.GetComponent<Image>();
        TextMeshProUGUI tempText = tempGameObject.GetComponentInChildren<TextMeshProUGUI>();

        if (owner == FieldReportItem.FieldReportOwnerTypes.Route)
        {
            tempImage.sprite = mapSprite;
            tempText.enabled = false;
        }
        else
        {
            tempText.enabled = true;
            tempText.text = ((int)owner).ToString();
            tempImage.sprite = postcardSprite;
        }

        // Appended here, before PopulateFromDataModel adds the null that follows the owner.
        ownersAndItemsLeftToRight.Add(tempRect);

        return tempRect;
    }
    
    private RectTransform CreateItems(FieldReportItem _fieldReportItem)
    {
        Debug.Log("Creating items");

        // discoveredByPolice picks the container, which the sweep later reads as found or missed.
        RectTransform parent = _fieldReportItem.discoveredByPolice ? foundContainer : missedContainer;
        GameObject tempGameObject = GameObject.Instantiate(itemResource, parent, false);
        RectTransform tempRect = tempGameObject.GetComponent<RectTransform>();
        Image tempImage = tempGameObject.GetComponent<Image>();
        if (_fieldReportItem.itemType == FieldReportItem.FieldReportItemTypes.Diversion)
        {
            // Sets overrideSprite, which IsRectAFootprint checks. Every non-diversion type gets
            // the footprint sprite.
            tempImage.overrideSprite = diversionsSprite;
        }
        else
        {
            tempImage.overrideSprite = footprintSprite;
        }

        ownersAndItemsLeftToRight.Add(tempRect);

        return tempRect;
    }
}
