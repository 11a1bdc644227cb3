/*
 * Drives the two-page journal spread by building block views from the JournalPaging data into left
 * and right columns. It keeps a foreground pair of columns with its own title and page number.
 * Copy methods move content between the main and foreground layers, so one layer can stay visible
 * while the other changes during the TurnNext or TurnPrev animation. Button clicks are only
 * forwarded as events. OnPageReady fires the fade-in event, refreshes the paging buttons and shows
 * one tab per non-empty data type, with the tab index matching the data type.
 */
using System;
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Models;
using Core.Objects.Classes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
	public class JournalView : MonoBehaviour
	{
		public static JournalView Instance;

		public RectTransform containerLeft;

		public RectTransform containerRight;

		public RectTransform containerFGLeft;

		public RectTransform containerFGRight;

		public TextMeshProUGUI pageTitleTMP;

		public TextMeshProUGUI pageTitleTMPFG;

		public TextMeshProUGUI pageNumTMP;

		public TextMeshProUGUI pageNumTMPFG;

		public JournalPageTurnButtonView PagePrevButton;

		public JournalPageTurnButtonView PageNextButton;

		public JournalContentBlockView[] BlockViewRefInstancesByType;

		public JournalTabView[] tabViews;

		public Animator anim;

		public Image multipageZoom;

		[HideInInspector]
		public JournalPaging journalPaging;

		public event Action NextButtonClickEvent;

		public event Action PrevButtonClickEvent;

		public event Action OnReadyToFadeNewContentInEvent;

		public event Action OnPageReadyComplete;

		private void Awake()
		{
			// Registers the inspector prefabs as the shared samples indexed by block type, which
			// PopulateColumnFromBlockDataList instantiates. Awake must therefore run before any
			// page is generated.
			JournalContentBlockView.BlockViewSamplesByBlockType = BlockViewRefInstancesByType;
			Instance = this;
			PagePrevButton.myButton.onClick.AddListener(OnPagePrevPressed);
			PageNextButton.myButton.onClick.AddListener(OnPageNextPressed);
		}

		public void OnDestroy()
		{
			Instance = null;
		}

		public void UpdatePagingButtonVisibility()
		{
			// Prev stays open on the first page of a type as long as an earlier type exists,
			// because paging can cross into it. Next works the same way for every type before
			// Diary.
			if (journalPaging.GetPrevAvailable() || journalPaging.currentDataType > JournalData.JournalDataTypes.Story)
			{
				PagePrevButton.Open();
			}
			else
			{
				PagePrevButton.Close();
			}
			if (journalPaging.GetNextAvailable() || journalPaging.currentDataType < JournalData.JournalDataTypes.Diary)
			{
				PageNextButton.Open();
			}
			else
			{
				PageNextButton.Close();
			}
			// Tab i stands for data type i, and tabs whose type has no data are hidden.
			for (int i = 0; i < tabViews.Length; i++)
			{
				if (Singleton<DataModel>.Instance.journalData.IsDataEmptyByType((JournalData.JournalDataTypes)i))
				{
					tabViews[i].Hide();
				}
			}
		}

		public void OnPagePrevPressed()
		{
			PrevButtonClickEvent();
		}

		public void OnPageNextPressed()
		{
			NextButtonClickEvent();
		}

		public void AnimateToNewPage(bool turnNext, bool bigTurn)
		{
			OnPageTurnStart();
			// The multi-page zoom image is shown only when bigTurn is set.
			multipageZoom.enabled = bigTurn;
			if (turnNext)
			{
				// The button on the turning side vanishes at once, while the other one closes with
				// its normal animation.
				PageNextButton.CloseInstant();
				PagePrevButton.Close();
				anim.Play("TurnNext");
			}
			else
			{
				PagePrevButton.CloseInstant();
				PageNextButton.Close();
				anim.Play("TurnPrev");
			}
		}

		public void GenerateBlockViewsForCurrentPage()
		{
			List<JournalContentBlockData> leftPageBlocks = journalPaging.GetBlocksForCurrentPage(0);
			List<JournalContentBlockData> rightPageBlocks = journalPaging.GetBlocksForCurrentPage(1);
			PopulateColumnFromBlockDataList(leftPageBlocks, containerLeft);
			PopulateColumnFromBlockDataList(rightPageBlocks, containerRight);
			SetPageTitleAndNumber(pageTitleTMP, pageNumTMP);
		}

		public void SetPageTitleAndNumber(TextMeshProUGUI _titleTMP, TextMeshProUGUI _numTMP)
		{
			_titleTMP.text = journalPaging.GetPageTitle();
			// The displayed number offsets the page by 33 per type. Page 4 of a type whose value
			// is 1 shows 4 + 2 * 33 = 70.
			_numTMP.text = (journalPaging.currentPage + ((int)(journalPaging.currentDataType + 1) * 33)).ToString();
		}

		public void GenerateBlockViewsForCurrentPageTempContainers()
		{
			List<JournalContentBlockData> leftPageBlocks = journalPaging.GetBlocksForCurrentPage(0);
			List<JournalContentBlockData> rightPageBlocks = journalPaging.GetBlocksForCurrentPage(1);
			PopulateColumnFromBlockDataList(leftPageBlocks, containerFGLeft);
			PopulateColumnFromBlockDataList(rightPageBlocks, containerFGRight);
			SetPageTitleAndNumber(pageTitleTMPFG, pageNumTMPFG);
		}

		internal void Reset()
		{
			// Clears both layers and snaps the buttons and tabs closed without any closing
			// animation.
			ClearContainer(containerFGLeft);
			ClearContainer(containerFGRight);
			ClearContainer(containerLeft);
			ClearContainer(containerRight);
			PagePrevButton.CloseInstant();
			PageNextButton.CloseInstant();
			for (int i = 0; i < tabViews.Length; i++)
			{
				tabViews[i].Reset();
			}
		}

		public void CloneFromFGLayerToMainAndClear()
		{
			CloneColumn(containerFGLeft, containerLeft);
			ClearContainer(containerFGLeft);
			CloneColumn(containerFGRight, containerRight);
			ClearContainer(containerFGRight);
			pageTitleTMP.text = pageTitleTMPFG.text;
			// The foreground fields are emptied after the copy, so the next turn starts from a
			// blank layer.
			pageTitleTMPFG.text = "";
			pageNumTMP.text = pageNumTMPFG.text;
			pageNumTMPFG.text = "";
		}

		public void CloneFromMainToFGLayer()
		{
			CloneColumn(containerLeft, containerFGLeft);
			CloneColumn(containerRight, containerFGRight);
			pageTitleTMPFG.text = pageTitleTMP.text;
			pageNumTMPFG.text = pageNumTMP.text;
			// Only the main page number is blanked here; the main title keeps its text until
			// something overwrites it.
			pageNumTMP.text = "";
		}

		/// <summary>
		/// Does the same copy as CloneFromMainToFGLayer, then rebuilds the main columns for the
		/// current page. The foreground then shows the old spread while the main layer already
		/// holds the new one.
		/// </summary>
		public void CloneFromMainToFGLayerAndGenerateBlocksInMain()
		{
			CloneColumn(containerLeft, containerFGLeft);
			CloneColumn(containerRight, containerFGRight);
			pageTitleTMPFG.text = pageTitleTMP.text;
			pageNumTMPFG.text = pageNumTMP.text;
			pageNumTMP.text = "";
			GenerateBlockViewsForCurrentPage();
		}

		public void OnPageTurnStart()
		{
			for (int i = 0; i < tabViews.Length; i++)
			{
				// The direction for tab i is i minus the current type, clamped to -1..1. With
				// current type 2, tab 0 gives -1, tab 2 gives 0 and tab 3 gives 1. Tabs whose side
				// changes are closed here so OnPageReady can reopen them in their new place.
				tabViews[i].HideIfDirectionIsChanged(Mathf.Clamp(i - (int)journalPaging.currentDataType, -1, 1));
			}
		}

		public void OnPageReady()
		{
			if (this.OnReadyToFadeNewContentInEvent != null)
			{
				this.OnReadyToFadeNewContentInEvent();
			}
			UpdatePagingButtonVisibility();
			for (int i = 0; i < tabViews.Length; i++)
			{
				if (!Singleton<DataModel>.Instance.journalData.IsDataEmptyByType((JournalData.JournalDataTypes)i))
				{
					// Show is ignored for tabs that are still open, so only tabs closed at turn
					// start, or never opened, are moved and animated in.
					tabViews[i].Show(Mathf.Clamp(i - (int)journalPaging.currentDataType, -1, 1), -0.5f);
				}
			}
			if (this.OnPageReadyComplete != null)
			{
				this.OnPageReadyComplete();
			}
		}

		public void OnFlapCurrentTab()
		{
			for (int i = 0; i < tabViews.Length; i++)
			{
				tabViews[i].FlapIfCurrent();
			}
		}

		public void CloneColumn(RectTransform sourceContainer, RectTransform targetContainer)
		{
			// Children are detached before Destroy because Destroy only takes effect at the end of
			// the frame. Without SetParent(null), childCount would never drop and the loop would
			// not end.
			while (targetContainer.childCount > 0)
			{
				Transform child = targetContainer.GetChild(0);
				child.SetParent(null);
				UnityEngine.Object.Destroy(child.gameObject);
			}
			for (int i = 0; i < sourceContainer.childCount; i++)
			{
				JournalContentBlockView component = sourceContainer.GetChild(i).GetComponent<JournalContentBlockView>();
				// Source children without a JournalContentBlockView are not copied.
				if (component != null)
				{
					JournalContentBlockView clone = UnityEngine.Object.Instantiate(component, targetContainer, false);
					// Instantiate does not bring over _blockData, so it is set by hand; a list
					// view takes its setup the same way, and an item view is the clone's own.
					clone._blockData = component._blockData;
					if (clone._blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.AchievementList)
					{
						clone.achievementListView.CopySetup(component.achievementListView);
					}
					else if (clone._blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.AchievementItem)
					{
						clone.achievementItemView = clone.GetComponent<JournalAchievementItemView>();
					}
					// Fade listeners are added to each clone just as they are to freshly generated
					// blocks.
					clone.AddFadeListenersIfAppropriate();
				}
			}
		}

		private void ClearFG()
		{
			ClearContainer(containerFGLeft);
			ClearContainer(containerFGRight);
		}

		private void ClearContainer(RectTransform cont)
		{
			while (cont.childCount > 0)
			{
				Transform child = cont.GetChild(0);
				child.SetParent(null);
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		public void PopulateColumnFromBlockDataList(List<JournalContentBlockData> blockDataList, RectTransform containerRect)
		{
			// The target is emptied first, so filling one container twice never leaves duplicate
			// blocks.
			while (containerRect.childCount > 0)
			{
				Transform child = containerRect.GetChild(0);
				child.SetParent(null);
				UnityEngine.Object.Destroy(child.gameObject);
			}
			for (int i = 0; i < blockDataList.Count; i++)
			{
				JournalContentBlockData data = blockDataList[i];
				// Page break entries get no view. Every other type picks its sample by the enum's
				// integer value, so the sample array order must match JournalContentBlockTypes.
				if (data.blockType != JournalContentBlockData.JournalContentBlockTypes.pageBreak)
				{
					JournalContentBlockView journalContentBlockView = UnityEngine.Object.Instantiate(JournalContentBlockView.BlockViewSamplesByBlockType[(int)data.blockType], containerRect, false);
					journalContentBlockView.AddFadeListenersIfAppropriate();
					journalContentBlockView.SetupFromJournalContentBlockData(ref data);
				}
			}
		}
	}
}
