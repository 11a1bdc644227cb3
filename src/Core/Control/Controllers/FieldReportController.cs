using System;
using Core.Arch.Models;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Core.Control.Controllers
{
    /// <summary>
    /// The police report after a route, loaded from the FieldReportCanvas prefab. The magnifying
    /// glass sweeps the route's and postcards' clues: each footprint found brings the police a
    /// step closer on the chase board, each diversion found puts them a step back. The distance
    /// left is handed to DataModel and the map closes, which takes the route.
    /// </summary>
    public class FieldReportController : MonoBehaviour
    {
        public static FieldReportController Instance;

        public static string TranslatedPaperData;
        public static string TranslatedFromRoute;
        public static string TranslatedToRoute;

        public FieldReportCurrentHandScript currentHand;
        public FieldReportChaseBoardScript chaseBoard;
        public TextMeshProUGUI paperDataTMP, fromRouteTMP, toRouteTMP;

        /// <summary>
        /// How long the finished board stays on screen before the report closes.
        /// </summary>
        public float EndWaitTime = 1.5f;

        public static void InstanceCreateIfNull(Action onCreated)
        {
            if (Instance != null)
            {
                onCreated();
                return;
            }

            Addressables.InstantiateAsync("FieldReportCanvas").Completed += handle =>
            {
                Instance = handle.Result.GetComponentInChildren<FieldReportController>(true);
                onCreated();
            };
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        public void Open()
        {
            gameObject.SetActive(true);

            paperDataTMP.text = TranslatedPaperData;
            fromRouteTMP.text = TranslatedFromRoute;
            toRouteTMP.text = TranslatedToRoute;

            chaseBoard.SetStartDistanceFromPolice(DataModel.Instance.policeDistance);

            currentHand.OnFootprintFoundDelegate = chaseBoard.StepForward;
            currentHand.OnDiversionFoundDelegate = chaseBoard.StepBack;
            currentHand.OnNothingFoundDelegate = chaseBoard.OnItemNotFound;
            currentHand.OnSweepCompleteDelegate = OnSweepComplete;

            currentHand.PopulateFromDataModel();
            currentHand.BeginSweepOverItems();
        }

        private void OnSweepComplete()
        {
            chaseBoard.OnEndingFlourish();
            DOVirtual.DelayedCall(EndWaitTime, Close);
        }

        private void Close()
        {
            DataModel.Instance.CompleteCurrentFieldReport(chaseBoard.GetDistanceToPolice());
            Destroy(gameObject);
            MapController.Instance.OnFieldReportComplete();
        }
    }
}
