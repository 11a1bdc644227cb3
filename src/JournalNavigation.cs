/*
 * Builds controller and keyboard navigation for the journal page each time the journal view
 * reports a page ready. It gathers, in order, the unlocked tabs, the visible page arrows, and the
 * shared journal, map and pause buttons, then the stamp buttons from both columns.
 * NavigationMain.ConfigurePageNavigation receives the list, then the two arrows are linked to each
 * other and the journal button is selected. The shared buttons are read from NavigationMain in
 * OnEnable, so they must already be assigned there, as LocationNavigation does in its Awake.
 * LateUpdate moves selection back to the journal button when a selected arrow has been hidden.
 */
using System.Collections.Generic;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JournalNavigation : MonoBehaviour
{
    [Header("Journal View")]
    [SerializeField] private JournalView journalView;

    [Header("Tab Buttons")]
    [SerializeField] private Button tabView0Button;
    [SerializeField] private Button tabView1Button;
    [SerializeField] private Button tabView2Button;
    [SerializeField] private Button tabView3Button;
    [SerializeField] private Button tabView4Button;

    [Header("Tab Rectangle Transforms")]
    [SerializeField] private RectTransform tabView0RectTf;
    [SerializeField] private RectTransform tabView1RectTf;
    [SerializeField] private RectTransform tabView2RectTf;
    [SerializeField] private RectTransform tabView3RectTf;
    [SerializeField] private RectTransform tabView4RectTf;

    [Header("Tab Views")] [SerializeField] private JournalTabView journalTabView0;
    [SerializeField] private JournalTabView journalTabView1;
    [SerializeField] private JournalTabView journalTabView2;
    [SerializeField] private JournalTabView journalTabView3;
    [SerializeField] private JournalTabView journalTabView4;

    [Header("Column Contents")] [SerializeField]
    private GameObject leftColumnContent;

    [SerializeField] private GameObject rightColumnContent;

    [Header("Page Next/Prev")]
    [SerializeField] private GameObject pagePrevGO;
    [SerializeField] private GameObject pageNextGO;
    [SerializeField] private Button pagePrevButton;
    [SerializeField] private Button pageNextButton;


    /// <summary>
    /// Cached from NavigationMain in OnEnable; they form the fixed tail of every navigation list,
    /// and journalButton is the default selection.
    /// </summary>
    private Button journalButton;
    private Button mapButton;
    private Button pauseButton;

    /// <summary>
    /// Arrow visibility captured during the last configuration; used only to decide whether the two
    /// arrows get linked to each other.
    /// </summary>
    private bool isPrevVisible;
    private bool isNextVisible;


    private void OnEnable()
    {
        // Every page-ready event rebuilds the whole navigation; OnDisable removes the handler so a
        // disabled journal stops reconfiguring.
        journalView.OnPageReadyComplete += ConfigureJournalNavigation;
        journalButton = NavigationMain.Instance.JournalButton;
        mapButton = NavigationMain.Instance.MapButton;
        pauseButton = NavigationMain.Instance.PauseButton;
    }

    private void OnDisable()
    {
        journalView.OnPageReadyComplete -= ConfigureJournalNavigation;
    }

    /// <summary>
    /// Returns a new list on every call, with tabs ordered from 4 down to 0. A tab is selectable
    /// only when its JournalTabView is not hidden and its rect is not rotated to 90. For example,
    /// tab 2 hidden and tab 3 at 90 degrees gives [tab4, tab1, tab0].
    /// </summary>
    private void AddSelectableTabButtons(out List<Button> tabButtonList)
    {
        tabButtonList = new List<Button>();

        // Temporarily ignore tabs that are showing the lock icon (when Z rotation is 90)
        float eulerAngleTab4 = tabView4RectTf.eulerAngles.z;
        float eulerAngleTab3 = tabView3RectTf.eulerAngles.z;
        float eulerAngleTab2 = tabView2RectTf.eulerAngles.z;
        float eulerAngleTab1 = tabView1RectTf.eulerAngles.z;
        float eulerAngleTab0 = tabView0RectTf.eulerAngles.z;
        // The angle read back from the transform is only close to 90, so it is compared
        // approximately; any other angle counts as unlocked.
        bool isEuler90Tab4 = Mathf.Approximately(eulerAngleTab4, 90f);
        bool isEuler90Tab3 = Mathf.Approximately(eulerAngleTab3, 90f);
        bool isEuler90Tab2 = Mathf.Approximately(eulerAngleTab2, 90f);
        bool isEuler90Tab1 = Mathf.Approximately(eulerAngleTab1, 90f);
        bool isEuler90Tab0 = Mathf.Approximately(eulerAngleTab0, 90f);

        bool hasTitleContent4 = !journalTabView4.isHidden && !isEuler90Tab4;
        bool hasTitleContent3 = !journalTabView3.isHidden && !isEuler90Tab3;
        bool hasTitleContent2 = !journalTabView2.isHidden && !isEuler90Tab2;
        bool hasTitleContent1 = !journalTabView1.isHidden && !isEuler90Tab1;
        bool hasTitleContent0 = !journalTabView0.isHidden && !isEuler90Tab0;

        // Check all tabs that contain content
        if (hasTitleContent4) tabButtonList.Add(tabView4Button);
        if (hasTitleContent3) tabButtonList.Add(tabView3Button);
        if (hasTitleContent2) tabButtonList.Add(tabView2Button);
        if (hasTitleContent1) tabButtonList.Add(tabView1Button);
        if (hasTitleContent0) tabButtonList.Add(tabView0Button);
    }

    public void ConfigureJournalNavigation()
    {
        // Create a main list
        List<Button> buttonsToConfig = new List<Button>();

        // Add tabs to the main list
        AddSelectableTabButtons(out List<Button> tabList);
        foreach (var tabValue in tabList)
        {
            buttonsToConfig.Add(tabValue);
        }

        // add prev/next arrows to main list
        isPrevVisible = pagePrevGO.activeSelf;
        // activeSelf reads only the arrow's own active flag, so an arrow under an inactive parent
        // still counts as visible here.
        isNextVisible = pageNextGO.activeSelf;

        if (isPrevVisible) buttonsToConfig.Add(pagePrevButton);
        if (isNextVisible) buttonsToConfig.Add(pageNextButton);

        // add main buttons (journal, map)
        buttonsToConfig.Add(journalButton);
        // The map button is included only while its Button component is enabled; the journal and
        // pause buttons are always added.
        if (mapButton.enabled) buttonsToConfig.Add(mapButton);
        buttonsToConfig.Add(pauseButton);
        GetStamps(ref buttonsToConfig); // access stamp buttons on journal


        // configure navigation on Main
        NavigationMain.Instance.ConfigurePageNavigation(ref buttonsToConfig, null);

        // Runs after ConfigurePageNavigation, so these links override whatever it set for the
        // arrows' right and left. Navigation is a struct, so it has to be copied, changed and
        // assigned back.
        if (isPrevVisible && isNextVisible)
        {
            // Button navigation configuration
            var prevButtonNavigation = pagePrevButton.navigation;
            var nextButtonNavigation = pageNextButton.navigation;

            // Define custom navigation rules
            prevButtonNavigation.selectOnRight = pageNextButton;
            nextButtonNavigation.selectOnLeft = pagePrevButton;

            pagePrevButton.navigation = prevButtonNavigation;
            pageNextButton.navigation = nextButtonNavigation;
        }

        
        // After every rebuild, selection starts on the journal button, whatever was selected
        // before.
        EventSystem.current.SetSelectedGameObject(journalButton.gameObject);
    }

    /// <summary>
    /// An arrow can be deactivated while it is still selected, for example after a page turn. Each
    /// frame this checks the arrow GameObjects and moves selection to the journal button.
    /// </summary>
    private void LateUpdate()
    {
        // If the next arrow is selected and not visible, then disable and default to journal icon
        if (EventSystem.current.currentSelectedGameObject == pageNextGO && !pageNextGO.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(journalButton.gameObject);
        }

        if (EventSystem.current.currentSelectedGameObject == pagePrevGO && !pagePrevGO.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(journalButton.gameObject);
        }
    }

    /// <summary>
    /// Handles the left column first, then the right, so right-column stamps follow left ones in
    /// the list. A column without a JournalAchievementListView among its children is skipped.
    /// Stamps named in stampEnumsToFlyIn are added first, in that order, with no enabled check. Any
    /// other stamp with an enabled Button is added after them.
    /// </summary>
    private void GetStamps(ref List<Button> buttonsToConfig)
    {
        JournalAchievementListView leftAchievementListView =
            leftColumnContent.GetComponentInChildren<JournalAchievementListView>();
        JournalAchievementListView rightAchievementListView =
            rightColumnContent.GetComponentInChildren<JournalAchievementListView>();

        if (leftAchievementListView != null)
        {
            var leftStampImages = leftAchievementListView.stampImages;

            // place all stamp buttons onto the sidebar in the correct spot
            foreach (var stampEnum in leftAchievementListView.stampEnumsToFlyIn)
            {
                // The enum value modulo 16 gives the index into stampImages; a value of 18 selects
                // index 2, and a value of 5 selects index 5.
                Button stampButton = leftStampImages[(int)stampEnum % 16].GetComponent<Button>();
                if (stampButton != null)
                {
                    buttonsToConfig.Add(stampButton);
                }
            }

            // This walks every stamp image, including those added above; the Contains check keeps
            // them from being added twice.
            var remainingImages = leftStampImages;

            // place remaining visible stamps into the array
            foreach (Image stampImage in remainingImages)
            {
                Button stampButton = stampImage.GetComponent<Button>();
                if (stampButton != null && !buttonsToConfig.Contains(stampButton) && stampButton.enabled)
                {
                    buttonsToConfig.Add(stampButton);
                }
            }
        }


        // Same two passes as the left column, applied to the right column's stamps.
        if (rightAchievementListView != null)
        {
            var rightStampImages = rightAchievementListView.stampImages;

            // place all stamp buttons onto the sidebar in the correct spot
            foreach (var stampEnum in rightAchievementListView.stampEnumsToFlyIn)
            {
                Button stampButton = rightStampImages[(int)stampEnum % 16].GetComponent<Button>();
                if (stampButton != null)
                {
                    buttonsToConfig.Add(stampButton);
                }
            }

            var remainingImages = rightStampImages;

            // place remaining visible stamps into the array
            foreach (Image stampImage in remainingImages)
            {
                Button stampButton = stampImage.GetComponent<Button>();
                if (stampButton != null && !buttonsToConfig.Contains(stampButton) && stampButton.enabled)
                {
                    buttonsToConfig.Add(stampButton);
                }
            }
        }
    }
}
