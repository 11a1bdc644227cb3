/*
 * Collects problems found during an automated playthrough and reports them in two places: red
 * overlay text drawn over the game and a timestamped text file under Reports/. Start creates the
 * folder, picks the file name and builds the overlay; Reset calls Start when no overlay exists
 * yet. Each report method wraps its message between BeginNewError, which numbers the error and
 * stamps the autoplayer's action index, and EndError, which appends context, refreshes the overlay
 * and rewrites the whole file. autoPlayer must be assigned and the overlay built before any
 * report, because BeginNewError and EndError read both directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Core.Arch.Extensions;
using Core.Arch.Models;
using Core.Arch.Enums;
using Core.Objects.Scripts;
using Core.Control.Controllers;
using Core.Arch;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Core.Control.Directors;
using TMPro;
using UnityEngine.UI;
using Core.Control;

namespace Core.Objects.Classes
{
    class AutoPlayReporting
    {
        /// <summary>
        /// The autoplayer whose activeIndex and playDataSB go into every error header and file. It
        /// has to be set from outside before anything is reported.
        /// </summary>
        internal AutoPlayOTA autoPlayer;
        AutoPlayOTA autoplayer;

        /// <summary>
        /// Holds all error text since the last Reset. EndError writes the whole of it to both the
        /// overlay and the file, so earlier errors stay visible.
        /// </summary>
        public StringBuilder errorLogData = new StringBuilder();
        /// <summary>
        /// Description of the last automated action. It is filled from outside and copied into an
        /// error whenever EndError includes the ink choice report.
        /// </summary>
        public StringBuilder whatIJustDidInfo = new StringBuilder();

        /// <summary>
        /// Numbers errors from 1 within a run. Only BeginNewError raises it, and Reset sets it back
        /// to 0.
        /// </summary>
        int errorCount = 0;

        /// <summary>
        /// When true, ink choices whose text is exactly "Debug" are skipped by the tappable and
        /// route check.
        /// </summary>
        public bool allowDebugTag = true;

        private TextMeshProUGUI myTMP;
        /// <summary>
        /// Choice names already reported by the tappable/route check, so one missing object is
        /// logged once per run rather than on every check. Reset clears it.
        /// </summary>
        private List<string> tappableErrorsCaught = new List<string>();

        /// <summary>
        /// Starts as the bare folder so Start can derive the directory from it and create it.
        /// StartNewFile then replaces it with a full file path.
        /// </summary>
        private string debugOutputPath = "Reports/";

        /// <summary>
        /// When true, each error also carries the local save's ink JSON, which can make the report
        /// much larger.
        /// </summary>
        public bool includeSaveInErrorOutput = false;

        /// <summary>
        /// Destroys the overlay canvas, which is the parent of the text object, so the text goes
        /// with it. Does nothing if the overlay was never built.
        /// </summary>
        public void Destroy()
        {
            if (myTMP != null)
            {
                UnityEngine.Object.Destroy(myTMP.transform.parent.gameObject);
            }
        }

        void StartNewFile()
        {
            // Names the file from the local time down to the second, digits only, so each new file
            // gets its own name unless two are started within the same second.
            debugOutputPath = "Reports/" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
        }

        public void Start()
        {
            // For "Reports/" the FileInfo's directory is the Reports folder. It is created here if
            // missing, before any file is written into it.
            FileInfo file = new FileInfo(debugOutputPath);

            if (!file.Directory.Exists)
            {
                Directory.CreateDirectory(file.DirectoryName);
            }

            StartNewFile();
            SetupTheCanvas();
        }

        void SetupTheCanvas()
        {
            // Builds a screen-space overlay canvas in code. Sorting order 999 draws it above
            // canvases with a lower order, and the scaler resizes it with the screen.
            var newReportCanvas = new GameObject("Report Canvas", typeof(RectTransform));
            var canvas = newReportCanvas.AddComponent<Canvas>();
            var scaler = newReportCanvas.AddComponent<CanvasScaler>();
            canvas.sortingOrder = 999;
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

            var newReportTMP = new GameObject("Report TMP", typeof(RectTransform));
            // Anchors stretched from (0,0) to (1,1) with zero offsets make the text fill the whole
            // canvas.
            var myRT = newReportTMP.GetComponent<RectTransform>();
            myRT.sizeDelta = Vector2.zero;
            myRT.anchorMin = Vector2.zero;
            myRT.anchorMax = Vector2.one;
            myRT.sizeDelta = Vector2.zero;
            myRT.anchoredPosition = Vector2.zero;
            myRT.offsetMin = Vector2.zero;
            myRT.offsetMax = Vector2.zero;
            myRT.sizeDelta = Vector2.zero;

            // The text is small and red, with a 2-unit margin on each side.
            this.myTMP = newReportTMP.AddComponent<TextMeshProUGUI>(); ;
            this.myTMP.fontSize = 8;
            this.myTMP.color = Color.red;

            this.myTMP.margin = Vector2.one * 2;

            // Parenting with worldPositionStays false keeps the stretched anchors relative to the
            // canvas.
            newReportTMP.transform.SetParent(newReportCanvas.transform, false);

        }

        /// <summary>
        /// Log callback. It will catch and report malformed stamp errors.
        /// </summary>
        public void LogCallback(string condition, string stackTrace, LogType type)
        {
            // Only Error-level messages containing this exact phrase are reported; all other log
            // messages are ignored. The parameter list matches a Unity log message callback.
            if (type == LogType.Error && condition.Contains("Setting Stamp's RelevantChoice but it isn't formatted correctly"))
            {
                BeginNewError();
                errorLogData.AppendLine("A stamp was malformed. It happened just after the following line.");
                EndError();
            }
        }

        void CurrentChoiceReport()
        {
            // Writes the story's current text, then the available choices numbered from 1, each
            // followed by its source path and target path.
            errorLogData.AppendLine($"'{DataModel.Instance.InkStory.currentText}'");
            errorLogData.AppendLine("The ink choices currently available are");
            errorLogData.AppendLine("---------------------------------------");
            int counter = 1;
            foreach (var choice in DataModel.Instance.InkCurrentChoices())
            {
                errorLogData.AppendLine(counter.ToString() + ") " + choice.text);
                errorLogData.AppendLine(choice.sourcePath + " -> " + choice.pathStringOnChoice);
                counter++;
            }
        }


        /// <summary>
        /// Called when the play data holds a non-numeric value. EndError appends the choice report
        /// and the last action.
        /// </summary>
        internal void ReportBadPlayData()
        {
            BeginNewError();
            errorLogData.AppendLine("The play data string had a none numerical value");
            EndError();
        }

        internal void Reset()
        {
            // Builds the overlay and folder on first use, so Reset works even if Start was never
            // called.
            if (myTMP == null)
                Start();

            errorLogData.Clear();
            errorCount = 0;
            tappableErrorsCaught.Clear();

            if (myTMP != null)
                myTMP.SetText("");

            // A fresh file name sends reports after a Reset to a new file and leaves the previous
            // file as it was.
            StartNewFile();
        }

        internal void ReportOnJournalImages()
        {
            string missingJournalImages = "";
            // Casts loop index 0 to 4 to JournalDataTypes, so only the types with those values are
            // checked.
            for (int i = 0; i < 5; i++)
            {
                var myData = DataModel.Instance.journalData.GetDataByType((JournalData.JournalDataTypes)i);

                for (int j = 0; j < myData.Count; j++)
                {
                    // Only entries that name an image but have no sprite loaded are checked. Each
                    // one is loaded from the sketches atlas by that name.
                    if (!string.IsNullOrEmpty(myData[j].imageSrc) && myData[j].image == null)
                    {
                        // Copies j so the callback reads the index of its own entry rather than
                        // the loop variable.
                        var entryIndex = j;
                        var load = Addressables.LoadAssetAsync<Sprite>("SketchesAtlas[" + myData[j].imageSrc + "]");
                        load.Completed += handle =>
                        {
                            if (handle.Result == null)
                            {
                                // Missing names build up as a comma-separated list with a trailing
                                // comma and space, for example "a, b, ".
                                missingJournalImages += $"{myData[entryIndex].imageSrc}, ";
                            }
                        };
                        // Waits for the load, so its callback has run before the check below.
                        load.WaitForCompletion();
                    }
                }
            }

            // Every load has completed by now, so each missing name is included.
            if (string.IsNullOrEmpty(missingJournalImages) == false)
            {
                BeginNewError();
                errorLogData.AppendLine("The following images were not found in the journal : ");
                errorLogData.Append(missingJournalImages);
                // The choice report and last action are left out, so this error holds only the
                // image list.
                EndError(false);
            }
        }

        /// <summary>
        /// Checks that each current ink choice has something the player could use: a tappable in
        /// the location data and the scene, or a route on the location and, while the map is open,
        /// its line on the map.
        /// </summary>
        internal void SanityCheckTappablesAndRouteChoices()
        {
            //Only check if the player is in a stable state so the objects are likely to exist.
            if((PostcardController.myState == ControllerStates.Closed) && !TappableScript.ATappableIsPlaying && JournalPresenter.myState == ControllerStates.Closed &&
                !LocationController.Instance.BackgroundTransition.inTransition && MapController.myState != ControllerStates.Busy
                && FieldReportController.Instance == null && !ActTitleController.Open)               
            {
                var currentChoices = DataModel.Instance.InkStory.currentChoices;

                //Check the current choices to be sure that we can find the relevant route or tappable on the map.
                //If not report it.
                foreach (var choice in currentChoices)
                {
                    if (allowDebugTag && choice.text == "Debug")
                        continue;

                    // Converts the choice text to the name used for tappables and routes. A null
                    // result is reported on every check, because it is never added to the caught
                    // list.
                    string choiceNameNative = choice.text.SplitParsedTextOnly(); //Choices stored in ink have already been processed
                    if (!tappableErrorsCaught.Contains(choiceNameNative))
                    {
                        if (choiceNameNative == null)
                        {
                            BeginNewError();
                            errorLogData.AppendLine("The choices contain a null return from choice.text.SplitParsedTextOnly.");
                            errorLogData.Append(" When parsing \"" + choice.text + "\"");
                            errorLogData.Append(", At location " + DataModel.Instance.AtLocation.InkVarName);
                            EndError();

                            continue;
                        }

                        bool isTappable = false;

                        // A match also links the tappable to this choice, so the check writes
                        // RelatedInkChoice as a side effect. The search stops at the first
                        // tappable with that name.
                        foreach (Tappable tap in DataModel.Instance.AtLocation.Tappables)
                        {
                            if (tap.Name == choiceNameNative)
                            {
                                tap.RelatedInkChoice = choice;
                                isTappable = true;
                            }

                            if(isTappable)
                            {
                                break;
                            }
                        }

                        if (isTappable == false)
                        {
                            Route route = null;

                            // Route links are the location name followed by the trimmed choice
                            // name. For example, location Name "Harbour" and choice " Gate " look
                            // up "HarbourGate".
                            route = DataModel.Instance.AtLocation.GetRouteByInkLink(DataModel.Instance.AtLocation.Name + choiceNameNative.Trim());

                            if (route == null)
                            {
                                tappableErrorsCaught.Add(choiceNameNative);

                                BeginNewError();
                                errorLogData.AppendLine("I can not find the following Tappable or route on the location.");
                                errorLogData.AppendLine("Tappable/Route : ");
                                errorLogData.Append("Tappable/Route : " + choiceNameNative.Trim());
                                errorLogData.Append(", At location " + DataModel.Instance.AtLocation.InkVarName);

                                errorLogData.AppendLine("If it is a route it will need to be named  : " + DataModel.Instance.AtLocation.Name + choiceNameNative.Trim());
                                EndError();
                            }
                            else if (MapController.myState >= ControllerStates.Open)
                            {
                                if (route.lineScript == null)
                                {
                                    tappableErrorsCaught.Add(choiceNameNative);

                                    BeginNewError();
                                    errorLogData.AppendLine("I cannot find the related route on the mapscene");
                                    errorLogData.Append("Route : " + choiceNameNative.Trim());
                                    errorLogData.Append(", At location " + DataModel.Instance.AtLocation.InkVarName);
                                    EndError();
                                }
                            }
                        }
                        else
                        {
                            //Now check that they are present on the script
                            if (TappableScript.GetFromName(choiceNameNative) == null)
                            {
                                tappableErrorsCaught.Add(choiceNameNative);

                                BeginNewError();
                                errorLogData.AppendLine("A tappable exists in the location but the TappableScript is not in the scene.");
                                errorLogData.Append("Tappable : " + choiceNameNative);
                                errorLogData.Append(". At location " + DataModel.Instance.AtLocation.InkVarName);
                                EndError();

                            }
                        }
                    }
                }
            }
        }

		void BeginNewError()
        {
            // The header uses the autoplayer's current action index, which ties the error to the
            // step just taken.
            errorCount++;
            errorLogData.AppendLine("##########################################");
            errorLogData.AppendLine($"## Error {errorCount} occured after action index {autoPlayer.activeIndex}");
            errorLogData.AppendLine("##########################################");
        }

        void EndError(bool showInkChoiceReport = true)
        {

            // Adds the ink text and choices plus the last action description. Callers pass false
            // to leave that context out.
            if (showInkChoiceReport)
            {
                CurrentChoiceReport();
                errorLogData.AppendLine("It was just as I did the following");
                errorLogData.AppendLine(whatIJustDidInfo.ToString());
            }
            if(includeSaveInErrorOutput)
            {
                 errorLogData.AppendLine(MainDirector.Instance.SaveManager.GetLocalSave().InkJson);
            }
            errorLogData.AppendLine("__________________________________");
   
            // The overlay is reset to its stretched size and shows the whole log so far, not just
            // this error.
            myTMP.rectTransform.sizeDelta = Vector2.zero;
            myTMP.SetText(errorLogData);

            // With append false the file is rewritten in full each time: play data, final action
            // index, language, then the whole log. The current file therefore always holds
            // everything since the last Reset.
            StreamWriter file = new StreamWriter(debugOutputPath, false);
            file.Write(autoPlayer.playDataSB);
            file.WriteLine("Final index point : " + autoPlayer.activeIndex);
            file.WriteLine("Language : " + DataModel.Instance.Language.Language);

            file.Write(errorLogData);

            file.Close();
        }

        internal void StallReport()
        {
            BeginNewError();
            errorLogData.AppendLine("The game has stalled");
            errorLogData.AppendLine("There are " + DataModel.Instance.InkStory.currentChoices.Count + " choices in ink");
            EndError();
            // The journal check follows the stall report. Any exception it throws is discarded,
            // and the stall report already written stands.
            try
            {
                ReportOnJournalImages();
            }
            catch { }
        }

        internal void ReportPlayThroughComplete()
        {
            // This banner skips BeginNewError, so it takes no error number and does not raise
            // errorCount.
            errorLogData.AppendLine("##########################################");
            errorLogData.AppendLine("## Playthrough has reached the credits view congratulations ##");
            errorLogData.AppendLine("##########################################");
            // Writing now saves the completion banner before the journal check below, which is not
            // wrapped in a try here.
            EndError(false);

            ReportOnJournalImages();

            errorLogData.AppendLine("##########################################");
            errorLogData.AppendLine("## If loop is selected I will now restart from a new file ##");
            errorLogData.AppendLine("##########################################");

            // Writes again so the restart banner, and any journal error added above, reach the
            // overlay and the file.
            EndError(false);
        }
    }
}
