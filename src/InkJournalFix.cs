/*
 * Rewrites the Ink story files under each subfolder of the project's Ink data directory so that
 * journal text lives in named constants. For every such subfolder it recreates a consts file and
 * walks the .ink files in five fixed subfolders line by line. Each quoted journal string it finds
 * is written out as a VAR line, and the story line is rewritten to refer to the constant's name.
 * Any remaining Journal( call has its last argument replaced by journalVar. Each story file is
 * overwritten in place, and the number of constants made per folder is logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = System.Object;

[CreateAssetMenu(menuName = "Ink Journal Fixer")]
public class InkJournalFix : ScriptableObject
{
    /// <summary>
    /// Triggered from the Odin inspector button. It runs synchronously and overwrites files on
    /// disk, with no confirmation and no undo.
    /// </summary>
    [Button("Transform Ink Journal Strings"), InfoBox("Be sure you know what you're doing! No warning, very slow, will override ink files.\n\n Never click on this button.", InfoMessageType.Error)]
    public void CreateJournalConsts()
    {
        // Each direct subdirectory of the Ink folder is handled on its own and gets its own consts
        // file.
        string[] inkFilePaths = 
            Directory.GetDirectories(Application.dataPath + ConstStrings.inkFilePathLocal);
        
        // FileMode.Create truncates any existing consts file, so each run rebuilds it from scratch
        // instead of appending to it.
        foreach(string inkFilePath in inkFilePaths)
        {
            using FileStream constStream = File.Open(inkFilePath + ConstStrings.journalConstsInkPath, FileMode.Create, FileAccess.ReadWrite);
            using StreamWriter constWriter = new StreamWriter(constStream);
            
            // All five subfolders (A1 to A4 and Newspaper) must exist under the folder, or
            // Directory.GetFiles throws DirectoryNotFoundException. Files are searched
            // recursively.
            List<string> allFilesInTransform = new List<string>(Directory.GetFiles(inkFilePath + ConstStrings.JournalInkA1SubPath, "*.ink", SearchOption.AllDirectories));
            allFilesInTransform.AddRange(Directory.GetFiles(inkFilePath + ConstStrings.JournalInkA2SubPath, "*.ink", SearchOption.AllDirectories));
            allFilesInTransform.AddRange(Directory.GetFiles(inkFilePath + ConstStrings.JournalInkA3SubPath, "*.ink", SearchOption.AllDirectories));
            allFilesInTransform.AddRange(Directory.GetFiles(inkFilePath + ConstStrings.JournalInkA4SubPath, "*.ink", SearchOption.AllDirectories));
            allFilesInTransform.AddRange(Directory.GetFiles(inkFilePath + ConstStrings.JournalInkNewspaperSubPath, "*.ink", SearchOption.AllDirectories));
            
            string journalNum;
            int totalAmountOfVarsInFolder = 0;

            foreach (string fileName in allFilesInTransform)
            {
                // The index restarts at zero for each file. Constant names stay distinct only
                // because each one also carries that file's journalNum.
                int currentJournalVarIndex = 0;
                // Counts the lines inserted so far into shiftedArray. Original line i therefore
                // sits at index i plus this count in the rewritten copy.
                int journalVarShiftToCompensate = 0; // This is tedious, but I want to minimize ink reading bugs

                // For example, "Day12.ink" gives journalNum "12", while a name with no digits such
                // as "intro.ink" gives "intro".
                if (Regex.IsMatch(Path.GetFileName(fileName), "\\d+"))
                {
                    journalNum = Regex.Match(Path.GetFileName(fileName), "\\d+").Value;
                }
                else
                {
                    journalNum = Regex.Match(Path.GetFileName(fileName), "\\w+").Value;
                }

                List<string> allLinesInFile = new List<string>(File.ReadAllLines(fileName));
                // Edits go to this copy, so the loop index keeps walking the unchanged original
                // lines.
                List<string> shiftedArray = new List<string>(allLinesInFile);

                for (int i = 0; i < allLinesInFile.Count; i += 1)
                {
                    string currentLine = allLinesInFile[i];
                    //Match any variable that ends with journal, but then NOT journalI
                    if (Regex.IsMatch(currentLine, ConstStrings.REGEX_VarIsDirectlyAsigned))
                    {
                        // The captured text is the content of the quoted value on this line, with
                        // the quotes stripped.
                        string journalString = Regex.Match(currentLine, ConstStrings.REGEX_CaptureDirectAsignValue).Groups[ConstStrings.REGEXCOLLECT_DirectAsign].Value;
                        currentJournalVarIndex += 1;
                        // The shift is increased before the insert, so the new line lands directly
                        // after the original. For example, a match at i=2 inserts at 3, and a
                        // second match at i=5 (now at 6) inserts at 7.
                        journalVarShiftToCompensate += 1;

                        // Gives names such as J_12_1, J_12_2 for the first and second constants
                        // found in file 12.
                        string journalVariableName = String.Format(ConstStrings.STRING_JournalNameConventionFull, journalNum, currentJournalVarIndex);
                        constWriter.WriteLine(String.Format(ConstStrings.STRING_JournalConstsNameConvention ,journalVariableName, journalString));
                        
                        // The original assignment line is kept. An inserted line then sets
                        // journalVar to the constant's name, or appends ",J_12_1" to it, depending
                        // on whether this line is a temp assignment.
                        if (Regex.IsMatch(currentLine, ConstStrings.REGEX_VarsIsTempAsigned))
                        {
                            shiftedArray.Insert(i + journalVarShiftToCompensate, String.Format(ConstStrings.STRING_ReplaceCurrentJournalVarWith, journalVariableName));
                        }
                        else
                        {
                            shiftedArray.Insert(i + journalVarShiftToCompensate, String.Format(ConstStrings.STRING_ReplaceTempJournalVarWith,
                                journalVariableName));
                        }
                    } 
                    //The following section deals with any instance of Journal(,) within the inkfile --> Replaces it with a const journal value
                    else if (Regex.IsMatch(currentLine, ConstStrings.REGEX_ContainsDirectJournalMethod))
                    {
                        // Group 1 runs through the opening quote of the second string argument,
                        // group 2 is that argument's text, and group 3 is the closing quote and
                        // the rest of the line.
                        GroupCollection capturedItems = Regex.Match(currentLine, ConstStrings.REGEX_CaptureDirectJournalMethodContent).Groups;

                        // Only the index moves here, not the shift, because this line is replaced
                        // in place instead of having a line inserted.
                        currentJournalVarIndex += 1;

                        string journalVariableName = String.Format(ConstStrings.STRING_JournalNameConventionFull, journalNum, currentJournalVarIndex);
                        constWriter.WriteLine(String.Format(ConstStrings.STRING_JournalConstsNameConvention, journalVariableName, capturedItems[ConstStrings.REGEXCOLLECT_InnerJournalMethodSingleQuoteValue].Value));
                        // For example, Journal("x", "Hello") in file 12 becomes Journal("x",
                        // "J_12_1"), and VAR J_12_1 = "Hello" goes into the consts file.
                        shiftedArray[i + journalVarShiftToCompensate] = capturedItems[ConstStrings.REGEXCOLLECT_StartingCapture].Value + journalVariableName + capturedItems[ConstStrings.REGEXCOLLECT_EndingCapture].Value;
                    }
                    //This section of code deals with any remaining Journal("example", 123) method call
                    else if (Regex.IsMatch(currentLine, ConstStrings.REGEX_ContainsAnyJournalMethod))
                    {
                        // The greedy first group ends at the last comma followed by whitespace. So
                        // Journal("x", 123) becomes Journal("x", journalVar).
                        shiftedArray[i + journalVarShiftToCompensate] = Regex.Replace(currentLine, 
                            "(.*Journal.*\\(.*\\,\\s+)(.*)\\)", 
                            "$1" + ConstStrings.STRING_CurrentJournalVarPassParam + ")");
                    }
                }

                File.WriteAllLines(fileName, shiftedArray);
                // Counts both direct assignments and Journal string calls, since both raise the
                // index.
                totalAmountOfVarsInFolder += currentJournalVarIndex;
            }
            
            // Flushed and closed here so the consts file is fully written before the summary is
            // logged.
            constWriter.Flush();
            constWriter.Close();
            constStream.Close();
            
            Debug.Log(String.Format(ConstStrings.LOG_MASSTATEMENT, inkFilePath, totalAmountOfVarsInFolder));
        }
    }
    
    /// <summary>
    /// Paths, output formats and patterns used by the rewrite. The REGEXCOLLECT values are group
    /// indices into the capture patterns.
    /// </summary>
    static class ConstStrings
    {
        public const string inkFilePathLocal = "/DataFiles/Ink";
        public const string journalConstsInkPath = "/Consts/JournalConsts.ink";

        public const string JournalInkA1SubPath = "/A1";
        public const string JournalInkA2SubPath = "/A2";
        public const string JournalInkA3SubPath = "/A3";
        public const string JournalInkA4SubPath = "/A4";
        public const string JournalInkNewspaperSubPath = "/Newspaper";

        public const string STRING_JournalNameConventionFull = "J_{0}_{1}";
        public const string STRING_JournalConstsNameConvention = "VAR {0} = \"{1}\"";
        public const string STRING_ReplaceCurrentJournalVarWith = "~ temp journalVar = \"{0}\"";
        public const string STRING_ReplaceTempJournalVarWith = "~ journalVar += \",{0}\"";
        public const string STRING_CurrentJournalVarPassParam = "journalVar";
        
        public const string LOG_MASSTATEMENT = "{0} Total: {1} journal variables added";

        public const string REGEX_VarIsDirectlyAsigned = ".*journal(?!I|image).*=.*\\\"(.*)\\\"";
        public const string REGEX_CaptureDirectAsignValue = ".*journal.*=.*\\\"(.*)\\\"";
        /// <summary>
        /// Needs leading whitespace and the word temp before the assignment.
        /// </summary>
        public const string REGEX_VarsIsTempAsigned = "\\s+.*temp.*=.*\\\"";
        public const string REGEX_ContainsDirectJournalMethod = ".*Journal\\s*\\(\\s*\\\".*\\\"\\s*,\\s*\\\"";
        public const string REGEX_CaptureDirectJournalMethodContent = "(.*Journal\\s*\\(\\s*\\\".*\\\"\\s*,\\s*\\\")(.*)(\\\".*)";
        public const string REGEX_ContainsAnyJournalMethod = ".*Journal.*\\(";

        /// <summary>
        /// The only capture group of REGEX_CaptureDirectAsignValue.
        /// </summary>
        public const int REGEXCOLLECT_DirectAsign = 1;
        /// <summary>
        /// Indices 1, 2 and 3 are the three groups of REGEX_CaptureDirectJournalMethodContent.
        /// </summary>
        public const int REGEXCOLLECT_StartingCapture = 1;
        public const int REGEXCOLLECT_EndingCapture = 3;
        public const int REGEXCOLLECT_InnerJournalMethodSingleQuoteValue = 2;
    }
}
