/*
 * Shows one large achievement stamp with its title and description. PopulateFromDataModel displays
 * the first achieved entry in the page's index range. The static OnSelectStamp, routed through
 * Instance, stages another achievement and plays the exit-enter animation. OnReadyForNext moves
 * the staged content onto the animated stamp, and OnFinalPlacement copies it to the main stamp.
 * Instance is claimed in RegisterForClicks when JournalView raises OnReadyToFadeNewContentInEvent.
 */
using UnityEngine;
using TMPro;
using Core.Objects.Classes;
using Core.Arch;
using Core.Objects.Scripts;
using UnityEngine.UI;
using Core.Arch.Models;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class JournalAchievementItemView : MonoBehaviour
{
	public TextMeshProUGUI textMesh;
	public TextMeshProUGUI descriptionTextMesh;
	public Image mainStampImage;
	public Image animStampImage;
	public Animator anim;

	/// <summary>
	/// The view that receives stamp selections; it is set in RegisterForClicks and cleared in
	/// OnDestroy only if it still points here.
	/// </summary>
	public static JournalAchievementItemView Instance;

	Sprite nextSprite;
	string nextString;
	string nextDescriptionString;
	bool playing;

    /// <summary>
    /// Number of consecutive achievement indices one page covers.
    /// </summary>
    private const int STAMPLIST_COUNT = 16;

    public void PopulateFromDataModel(int offset)
	{
		int storyOffset = JournalAchievementListView.GetStoryOffset();

		// Page offsets are relative to the story: story B (offset 31) with page offset 16 scans
		// from 47 up to min(49, 63) = 49.
		offset += storyOffset;
		int counter = 0;
		int startIndex = offset;
		int stopIndex = Mathf.Min(JournalAchievementListView.GetStoryMaxValue(), STAMPLIST_COUNT + offset);

		bool foundMatch = false;
		for (int i = startIndex; i < stopIndex; i++)
		{
			// Save data is indexed by the absolute achievement enum value.
			AchievementSaveItem achievementSaveItem = AchievementManager.Instance.achievementSaveData[i];
			if (achievementSaveItem != null && achievementSaveItem.achieved)
			{
				mainStampImage.color = Color.white;

                // The sprite arrives asynchronously when the Addressables load completes; the text
                // below is set immediately.
                JournalAchievementListView.GetSpriteByEnum((AchievementNames.AchievementEum)i, true, (sprite) =>
                {
                    animStampImage.sprite = mainStampImage.sprite = sprite;
                });

                var achievementText = AchievementNames.GetAchievementText((AchievementNames.AchievementEum)i);
                if (DataModel.Instance.Language.ArabicSupport)
                    achievementText = ArabicSupport.ArabicFixer.Fix(achievementText);

                textMesh.text = nextString = "<style=\"Journal\">" + achievementText + "</style>";

                var achievementDescText = AchievementNames.GetAchievementDescription((AchievementNames.AchievementEum)i);
                if (DataModel.Instance.Language.ArabicSupport)
                    achievementDescText = ArabicSupport.ArabicFixer.Fix(achievementDescText);
                descriptionTextMesh.text = nextString = "<style=\"Journal\">" + achievementDescText + "</style>";

				foundMatch = true;
				// Only the first achieved entry in the range is shown.
				break;
			}
			++counter;
		}
		if (!foundMatch)
		{
			// With no achieved entry in range, the big stamp is hidden.
			mainStampImage.enabled = false;
		}
        if (JournalView.Instance != null)
        {
            // Removing before adding keeps exactly one subscription when this runs repeatedly.
            JournalView.Instance.OnReadyToFadeNewContentInEvent -= RegisterForClicks;
            JournalView.Instance.OnReadyToFadeNewContentInEvent += RegisterForClicks;
		}
	}

	/// <summary>
	/// Only the staged values change while an animation is running; the running animation picks
	/// them up through OnReadyForNext.
	/// </summary>
	public static void OnSelectStamp(AchievementNames.AchievementEum achievement)
	{
        if (Instance == null)
            return;
        JournalAchievementListView.GetSpriteByEnum(achievement, true, (sprite) =>
        {
            Instance.nextSprite = sprite;
        });
		Instance.nextString = AchievementNames.GetAchievementText(achievement);
		Instance.nextDescriptionString = AchievementNames.GetAchievementDescription(achievement);

		if (!Instance.playing)
		{
			Instance.playing = true;
			Instance.anim.enabled = true;
			Instance.anim.Play("AchievementStampExitEnter", 0, 0);
			// The main stamp stays hidden until OnFinalPlacement re-enables it.
			Instance.mainStampImage.enabled = false;
		}
    }

	public void RegisterForClicks()
	{
		Instance = this;
	}

	/// <summary>
	/// Applies the staged sprite and texts to the animated stamp and clears playing so a new
	/// selection can start the animation again.
	/// </summary>
	private void OnReadyForNext()
	{
		animStampImage.sprite = nextSprite;
        textMesh.text = "<style=\"Journal\">" + nextString + "</style>";
        descriptionTextMesh.text = "<style=\"Journal\">" + nextDescriptionString + "</style>";
        playing = false;
	}
    private void OnFinalPlacement()
    {
        mainStampImage.enabled = true;
        mainStampImage.color = Color.white;
        mainStampImage.sprite = this.animStampImage.sprite;
        playing = false;
    }

    private void OnDestroy()
	{
        if (JournalView.Instance != null)
        {
            JournalView.Instance.OnReadyToFadeNewContentInEvent -= RegisterForClicks;
        }
        // The static reference is cleared only if it still refers to this view.
        if (Instance == this)
            Instance = null;
	}

	// Use this for initialization
	void Awake()
	{
        if (JournalView.Instance != null)
        {
            JournalView.Instance.OnReadyToFadeNewContentInEvent -= RegisterForClicks;
            JournalView.Instance.OnReadyToFadeNewContentInEvent += RegisterForClicks;
        }
    }

	void Start()
	{
		textMesh.rectTransform.sizeDelta = Vector2.up * 100 + Vector2.right * 386;
		anim.enabled = false;
		animStampImage.transform.parent.gameObject.SetActive(false);

        // Only the copy placed under an object named ColumnContent stays subscribed, so only it
        // can claim Instance.
        if (transform.parent.name != "ColumnContent")
        {
            if (JournalView.Instance != null)
                JournalView.Instance.OnReadyToFadeNewContentInEvent -= RegisterForClicks;
        }
	}
}
