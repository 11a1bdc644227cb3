/*
 * Fills one journal page of stamp thumbnails from achievement save data. PopulateFromDataModel
 * walks the page's absolute achievement indices. It shows revealed, achieved entries with their
 * thumbnail and an enabled button, queues achieved but unrevealed ones, and hides slots past the
 * end of the range. When JournalView raises OnReadyToFadeNewContentInEvent, FadeIn runs
 * FlyInUnrevealedStamps, which marks each queued achievement revealed and flies its thumbnail onto
 * its slot, 0.2 s apart. Static helpers give each story's index range and load stamp sprites
 * through Addressables.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Core.Objects.Classes;
using Core.Arch;
using Core.Objects.Scripts;
using System.Collections.Generic;
using UnityEngine.UI;
using Core.Arch.Models;
using System;
using Core.Arch.Enums;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class JournalAchievementListView : MonoBehaviour
{
	public List<AchievementNames.AchievementEum> stampEnumsToFlyIn = new List<AchievementNames.AchievementEum>();

	public Image[] stampImages;
    public JournalAchievementStampThumbFlyIn flyInResource;

    /// <summary>
    /// Absolute achievement index of slot 0; it converts between slot numbers and enum values.
    /// </summary>
    int myOffset = 0;
    bool startCoroutineOnStart = false;

    public TextMeshProUGUI pageNumberTextField;

	public void PopulateFromDataModel(int offset)
	{
		int storyOffset = GetStoryOffset();

		offset += storyOffset;

		myOffset = offset;

		int counter = 0;

		// i is the absolute achievement index and counter the slot; for story A with offset 0 and
		// 16 slots this covers 0..15.
		for (int i = offset; i < Mathf.Min(GetStoryMaxValue(), stampImages.Length + offset); i++)
		{
			AchievementSaveItem achievementSaveItem = AchievementManager.Instance.achievementSaveData[i];
			if (achievementSaveItem != null && achievementSaveItem.achieved)
			{
				if (achievementSaveItem.revealed)
				{
					stampImages[counter].color = Color.white;
					// Copied so the asynchronous callback writes to this slot, not to whatever
					// counter holds when the load finishes.
					var spriteIndex = counter;
					GetSpriteByEnum((AchievementNames.AchievementEum)i, false, (sprite) =>
					{
						stampImages[spriteIndex].sprite = sprite;
						stampImages[spriteIndex].GetComponent<Button>().enabled = true;
					});
				}
				else
				{
					// Not shown yet; the slot keeps its prefab appearance until the fly-in reaches
					// it.
					stampEnumsToFlyIn.Add((AchievementNames.AchievementEum)i);
					startCoroutineOnStart = true;
				}
			}
			++counter;
		}
		// Only slots beyond the story's last index are hidden; unachieved slots inside the range
		// stay enabled.
		for (int i = counter; i < stampImages.Length; i++)
		{
			stampImages[i].enabled = false;
		}

		// An offset past the story's first index is treated as the second page.
		if (offset > storyOffset)
			pageNumberTextField.text = "2/2";
	}

	/// <summary>
	/// Story B's achievements start at index 31; stories A, C and D start at 0, and any other value
	/// throws.
	/// </summary>
	public static int GetStoryOffset()
	{
		int storyOffset = 0;
		switch (Singleton<DataModel>.Instance.CurrentGameStoryType)
		{
			case GameStoryType.B:
			{
				storyOffset = 31;
				break;
			}
			case GameStoryType.A:
			case GameStoryType.C:
			case GameStoryType.D:
				break;
            default:
                throw new ArgumentOutOfRangeException();
		}

		return storyOffset;
	}

    /// <summary>
    /// Exclusive upper index: 30 for A and 49 for B. C and D give 0, so the page loops run zero
    /// times and every slot is hidden.
    /// </summary>
    public static int GetStoryMaxValue()
    {
        int maxValue = 0;
        switch (Singleton<DataModel>.Instance.CurrentGameStoryType)
        {
            case GameStoryType.A:
            {
                maxValue = 30;
                break;
            }
            case GameStoryType.B:
            {
                maxValue = 49;
                break;
            }
            case GameStoryType.C:
            case GameStoryType.D:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return maxValue;
    }

    public void OnStampClicked(int stampClicked)
    {
        // Slot index plus the page offset gives the enum value; nothing happens if no item view
        // has registered.
        JournalAchievementItemView.OnSelectStamp((AchievementNames.AchievementEum)(stampClicked + myOffset));
    }

	public IEnumerator FlyInUnrevealedStamps()
	{
		// Waits one frame before the first fly-in.
		yield return null;
        float delay = 1.0f;
		for (int i = 0; i < stampEnumsToFlyIn.Count; i++)
		{
			//instantiate the fly in thumb thingy
			JournalAchievementStampThumbFlyIn newFlyIn = Instantiate(flyInResource, transform);
			AchievementNames.AchievementEum stampedEnum = stampEnumsToFlyIn[i];
			//mark it revealed
			AchievementManager.Instance.SetAchievementSaveRevealed(stampedEnum);

			// Maps the enum back to its slot on this page.
			Image targetImage = stampImages[(int)stampedEnum - myOffset];
            GetSpriteByEnum(stampedEnum, false, (sprite) =>
            {
                //startPlaying it
                newFlyIn.BeginPlay(targetImage, sprite);
                targetImage.GetComponent<Button>().enabled = true;
            });
			delay = .2f;
			// Uses unscaled time, so the 0.2 s spacing holds even with Time.timeScale at 0.
			while (delay > 0)
			{
				yield return null;
				delay -= Time.unscaledDeltaTime;
			}


		}
	}

    /// <summary>
    /// Loads the sprite addressed as atlas name plus the enum name in brackets, for example
    /// "AchievementStampLargeAtlas[X]" for a member named X with large true, and passes
    /// handle.Result to onComplete.
    /// </summary>
    public static void GetSpriteByEnum(AchievementNames.AchievementEum achievementEnum, bool large, Action<Sprite> onComplete)
    {
         string atlasName = large ? "AchievementStampLargeAtlas" : "AchievementStampThumbsAtlas";
        
        Addressables.LoadAssetAsync<Sprite>(atlasName + "[" + achievementEnum + "]").Completed += (handle) =>
        {
            onComplete?.Invoke(handle.Result);
        };     

    }

    public void FadeIn()
    {
        // Does nothing unless PopulateFromDataModel queued at least one unrevealed stamp.
        if (startCoroutineOnStart)
            StartCoroutine(FlyInUnrevealedStamps());
    }

	private void OnEnable()
	{
        if (JournalView.Instance != null)
        {
            JournalView.Instance.OnReadyToFadeNewContentInEvent -= FadeIn;
            JournalView.Instance.OnReadyToFadeNewContentInEvent += FadeIn;
        }
    }

	private void OnDestroy()
	{
        if (JournalView.Instance != null)
        {
            JournalView.Instance.OnReadyToFadeNewContentInEvent -= FadeIn;
        }
    }

	internal void CopySetup(JournalAchievementListView achievementListView)
	{
		// List is a reference type, so both views share the same queue object.
		stampEnumsToFlyIn = achievementListView.stampEnumsToFlyIn;
		myOffset = achievementListView.myOffset;
		startCoroutineOnStart = achievementListView.startCoroutineOnStart;
    }
}
