/*
 * An editor-created tutorial asset with inspector settings, runtime counters and three callbacks.
 * The runtime supplies the callbacks through StoreActions, and StartAction, ResetAction and
 * KillAction then invoke them. SoftReset puts the state and counters back to their starting
 * values. HardReset also copies the asset's name into Name.
 */
using System;
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Enums;
using Core.ScriptableObjects.Tutorials;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Tutorials/TutorialInstance")]
public class TutorialInstance : SerializedScriptableObject
{
    #region FormatHelpers
    [UsedImplicitly]
    [TextArea]
    [HideInTables]
    public string Notes;
    #endregion
    #region Public Variables
    /// <summary>
    /// Read-only in the inspector, so it is filled by HardReset from the asset name.
    /// </summary>
    [ReadOnly, VerticalGroup("Settings"), LabelWidth(100)]
    public string Name;

    [VerticalGroup("Settings"), LabelWidth(100)]
    public int Order = 0;

    [VerticalGroup("Events")]
    public List<GlobalEvent> OnTriggerEvents = new List<GlobalEvent>();

    [VerticalGroup("Events")] 
    public List<GlobalEvent> OffTriggerEvents = new List<GlobalEvent>(); 
    [VerticalGroup("Settings"), LabelWidth(100)]
    public float SecondsBeforeShowing;
    /// <summary>
    /// Read-only in the inspector; SoftReset sets it back to zero.
    /// </summary>
    [ReadOnly, VerticalGroup("Settings"), LabelWidth(100)]
    public float Timer = 0;

    [VerticalGroup("Settings"), LabelWidth(100)]
    public bool PlaysOnce = false;
    [ReadOnly, VerticalGroup("Settings"), LabelWidth(100)]
    public int TimesPlayed = 0;

    [VerticalGroup("Settings"), LabelWidth(100)]
    public TutorialState State = TutorialState.Waiting;

    #endregion
    #region Actions
    private Action _startAction;
    private Action _resetAction;
    private Action _killAction;
    private Action<bool> _isEnabled;

    #endregion

    /// <summary>
    /// Must be called before StartAction, ResetAction or KillAction. Otherwise the stored delegate
    /// is null and invoking it throws NullReferenceException.
    /// </summary>
    public void StoreActions(Action onStart, Action onReset, Action onKill)
    {
        _startAction = onStart;
        _resetAction = onReset;
        _killAction = onKill;
    }

    public void StartAction()
    {
        _startAction();
    }
    
    public void ResetAction()
    {
        _resetAction();
    }

    public void KillAction()
    {
        _killAction();
    }

    /// <summary>
    /// SoftReset runs first, then Name takes the asset's object name, so a renamed asset shows its
    /// new name.
    /// </summary>
    public void HardReset()
    {
        SoftReset();
        Name = name;
    }

    /// <summary>
    /// Returns the tutorial to Waiting with zero plays and zero time. Name and the stored actions
    /// are left unchanged.
    /// </summary>
    public void SoftReset()
    {
        State = TutorialState.Waiting;
        TimesPlayed = 0;
        Timer = 0f;
    }
    
}
