/*
 * Drives the journal screen's open and close animation and its page and tab navigation. It shares
 * one JournalPaging object with JournalView, so both read the same position. Enabling the object
 * opens the journal: pivot and Y scale are tweened, then it is marked open. Close reverses the
 * tween, and FinaliseClose returns the scene director from the additional scene.
 */
using Core.Arch;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Core.Objects.Classes;
using Core.Arch.Models;
using Core.Arch.Enums;
using Core.Control.Directors;

namespace Core.Objects.Scripts
{
    public class JournalPresenter : MonoBehaviour
    {        
        public static JournalPresenter Instance;           

        [SerializeField] JournalView _view;

        private JournalData.JournalDataTypes _currentDataType;
        public JournalData.JournalDataTypes currentDataType {get{return _currentDataType;} set{_currentDataType = value;}}
        
        [HideInInspector]
        public bool IsFullyClosed;

        /// <summary>
        /// Static, so every instance shares it. It becomes Opening in Open, Open in FinaliseOpen,
        /// Closing in Close, and Closed on disable, on destroy and in FinaliseClose.
        /// </summary>
        public static ControllerStates myState = ControllerStates.Closed;

        RectTransform   rectTransform;
        Vector2         startPivot;

        /// <summary>
        /// The scale the journal grows from when opening and shrinks back to on Y when closing.
        /// </summary>
        public Vector3 openingScale;

        [HideInInspector]
        public JournalPaging journalPaging = new JournalPaging();

        void Awake()
        {
            _view.NextButtonClickEvent += OnPageNext;
            _view.PrevButtonClickEvent += OnPagePrev;

            rectTransform = GetComponent<RectTransform>();
            _view.journalPaging = journalPaging;

            // Both the presenter and the paging object start on the Lyrics type.
            currentDataType = journalPaging.currentDataType =  JournalData.JournalDataTypes.Lyrics;

            Instance = this;
        }

        void OnEnable()
        {            
            AnalyticsEvent.ScreenVisit("Journal");

            // Subscribing here and opening immediately means that enabling the object is what
            // opens the journal.
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.CloseJournal, Close);          
            
            Open();
        }

        void OnDisable()
        {      
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.CloseJournal);

            myState = ControllerStates.Closed;
        }

        void OnDestroy()
        {
            //Obsessive destroy because it's re-used in cutscenes
            myState = ControllerStates.Closed;
            Instance = null;
        }

        #region PAGING

        public void OnPagePrev()
        {            
            bool multipage = false;

            // On the first page, Prev steps back through data types, skipping empty ones but
            // stopping at type 0 even if it is empty. For example, from type 3 with types 2 and 1
            // empty, it lands on 0.
            if(journalPaging.currentPage == 0)
            {
                //journal data is linear and has fewer items than pages

                if(_currentDataType != 0)
                {
                    currentDataType--;

                    while(   DataModel.Instance.journalData.IsDataEmptyByType(_currentDataType)
                        &&  _currentDataType != 0)
                    {
                        if(_currentDataType != 0)
                            currentDataType--;
                    }
                }

                journalPaging.SetCurrentBlockDataFromDataModel(currentDataType, true);          

                multipage = true;
            }
            else
            {
                journalPaging.PrevPage();
            }

            UpdateCurrentPage(false,multipage);  
        }

        public void OnPageNext()
        {      
            bool multipage = false;

            // The last two pages count as the end. For example, with 6 pages a Next from page 4
            // moves on to the next non-empty type, stopping at Achievements.
            if(journalPaging.currentPage >= journalPaging.totalPageCount-2)
            {
                //journal data is linear and has fewer items than pages               
                if( _currentDataType != JournalData.JournalDataTypes.Achievements)
                {
                    currentDataType++;

                    while(   DataModel.Instance.journalData.IsDataEmptyByType(_currentDataType) 
                        &&  _currentDataType != JournalData.JournalDataTypes.Achievements)
                    {
                        if(_currentDataType != JournalData.JournalDataTypes.Achievements)
                            currentDataType++;
                    }
                }

                journalPaging.SetCurrentBlockDataFromDataModel(_currentDataType);  

                multipage = true;
            }
            else
            {
                journalPaging.NextPage();
            }

            UpdateCurrentPage(true,multipage);    
        } 

        public void OnTabPressed(int tabIndex)
        {            
            // Pressing the current tab is ignored only on its first page; otherwise it reloads
            // that type. The animation direction comes from comparing tab indices.
            if(tabIndex == (int)currentDataType && journalPaging.currentPage == 0)
                return;

            bool next = tabIndex > (int) currentDataType; 

            currentDataType = (JournalData.JournalDataTypes) tabIndex;
            journalPaging.SetCurrentBlockDataFromDataModel(_currentDataType, true);

            UpdateCurrentPage(next, true);    
        } 

        public void UpdateCurrentPage(bool next, bool multipage)
        {
            _view.AnimateToNewPage(next,multipage);
        }  

        /// <summary>
        /// Rebuilds block views and button visibility without animating, which Open needs before
        /// its tweens start.
        /// </summary>
        public void UpdateCurrentPageInstant()
        {            
            _view.GenerateBlockViewsForCurrentPage();
            _view.UpdatePagingButtonVisibility();
        }  

        #endregion  

        public void FinaliseClose()
        {
            // Any exception from resetting the view is discarded, so the rest of the close
            // sequence still runs.
            try
            {
                _view.Reset();
            }
            catch{}

            IsFullyClosed = true;          
            Singleton<SceneDirector>.Instance.PreviousFromAdditional();          
            myState = ControllerStates.Closed;

            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.OnOptionFinishedClosing);
        }

        public void Close()
        {            
            // Only an open journal can close, so a close request during the opening animation is
            // ignored.
            if(myState != ControllerStates.Open)
                return;

            myState = ControllerStates.Closing;

            rectTransform.DOPivotY(1, 0.4f);
            rectTransform
                    .DOScaleY(openingScale.y, 0.4f)
                    .OnComplete(FinaliseClose);
            
            //clear blurs
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.LocationBlurOff);
        }

        public void Open()
        {       
            myState = ControllerStates.Opening;

            IsFullyClosed = false;
            currentDataType = DataModel.Instance.journalData.lastAddedDataType;
            journalPaging.SetCurrentBlockDataFromDataModel(currentDataType, true);

            UpdateCurrentPageInstant();

            startPivot = rectTransform.pivot;
            startPivot.y = 1;
            // From with true applies the start pose immediately. The pivot moves from 1 to 0 over
            // 0.3 s, while Y scale grows from openingScale after 0.15 s, so FinaliseOpen runs
            // after about 0.35 s.
            rectTransform
                .DOPivotY(0, 0.3f)
                    .From(startPivot,true);           

            rectTransform
                    .DOScaleY(1f, 0.2f)
                        .From(openingScale,true)
                        .SetDelay(0.15f)
                    .OnComplete(FinaliseOpen); 

            //pass through blurs
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.LocationBlurOn);
        }

        public void FinaliseOpen()
        {
            _view.OnPageReady();            
            // Only after this state change can Close proceed.
            myState = ControllerStates.Open;

            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.OnOptionFinishedOpening);
        }
    }
}
