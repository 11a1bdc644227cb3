/*
 * Starts a new game for story A, B or C and shows a confirmation dialogue first when a save for
 * that story already exists; it also closes the story selection back to the scene flow. Both exits
 * play the Out animator trigger and wait a fixed DOVirtual delay before handing control to
 * MainDirector or SceneDirector. IsConfirmationOpen is true only while a dialogue opened here is
 * showing, and backing out of a dialogue returns focus to the first button.
 */
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Enums;
using Core.Control.Directors;
using Core.Objects.Scripts;
using Core.ScriptableObjects;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Handles confirming over an existing save / starting game
/// </summary>
public class StorySelectPresenter : MonoBehaviour
{
    [SerializeField] private List<Button> _buttons;
    [SerializeField] private GameObject _loadingIcon;
    [SerializeField] private SaveManager _saveManager;
    [SerializeField] private Animator Animator;
    [SerializeField] private Animator PopupAnimator;
    [SerializeField] private GameObject ClosePopupButton;
    [SerializeField] private GameObject CloseStoryButton;

    /// <summary>
    /// Trigger hashes computed once for the Animator.SetTrigger calls.
    /// </summary>
    private static readonly int Out = Animator.StringToHash("Out");
    private static readonly int Popup = Animator.StringToHash("Popup");
    private static readonly int Popdown = Animator.StringToHash("Popdown");

    /// <summary>
    /// Guards CloseStorySelect against repeated presses; OnDisable resets it so a re-enabled screen
    /// can close again.
    /// </summary>
    private bool closing;
    private bool _popupButtonClicked = false;

    public bool IsConfirmationOpen
    {
        get;
        private set;
    }

    private void OnDisable()
    {
        closing = false;
    }

    public void StartNewGameA()
    {
        StartNewGame(GameStoryType.A);
    }

    public void ComingSoonPopup()
    {
        IsConfirmationOpen = true;
        ConfirmationDialoguePresenter.CreateDialogue("ComingSoon", () =>
        {
            EventSystem.current.SetSelectedGameObject(_buttons[0].gameObject);
            IsConfirmationOpen = false;
        });
    }
    
    public void ShowPopup()
    {
        // Repeated presses are ignored until HidePopup clears the flag; while the popup shows,
        // focus moves to its close button and the story close button is hidden.
        if (_popupButtonClicked)
        {
            return;
        }
        else
        {
            _popupButtonClicked = true;
        }

        PopupAnimator.SetTrigger(Popup);
        EventSystem.current.SetSelectedGameObject(ClosePopupButton.gameObject);
        CloseStoryButton.SetActive(false);
    }

    public void HidePopup()
    {
        PopupAnimator.SetTrigger(Popdown);
        EventSystem.current.SetSelectedGameObject(_buttons[0].gameObject);
        CloseStoryButton.SetActive(true);
        _popupButtonClicked = false;
    }

    public void StartNewGameB()
    {
        StartNewGame(GameStoryType.B);
    }

    public void StartNewGameC()
    {
        StartNewGame(GameStoryType.C);
    }

    public void CloseStorySelect()
    {
        // The first press triggers the Out animation and, 1.5 seconds later,
        // SceneDirector.Next(false); later presses are ignored.
        if (closing)
        {
            return;
        }

        closing = true;
        Animator.SetTrigger(Out);
        DOVirtual.DelayedCall(1.5f, () =>
        {
            Singleton<SceneDirector>.Instance.Next(false);
        });
    }

    private void StartNewGame(GameStoryType type)
    {
        // With an existing save for this story, the start waits for the player's confirmation;
        // cancelling only restores focus.
        if (_saveManager.IsThereASaveGame(type))
        {
            IsConfirmationOpen = true;
            ConfirmationDialoguePresenter.CreateDialogue("Messenger_Warning", "CloudConfirmation", () =>
            {
                BeginStartNewGame(type);
                IsConfirmationOpen = false;
            }, () =>
            {
                EventSystem.current.SetSelectedGameObject(_buttons[0].gameObject);
                IsConfirmationOpen = false;
            });
        }
        else
        {
            BeginStartNewGame(type);
        }
    }

    private void BeginStartNewGame(GameStoryType type)
    {
        // Buttons are disabled first so that further presses cannot start a second game during the
        // 2-second delay before MainDirector starts it.
        DisableAllButtons();
        _loadingIcon.SetActive(true);
        Animator.SetTrigger(Out);
        DOVirtual.DelayedCall(2f, () =>
        {
            Singleton<MainDirector>.Instance.StartGame(type);
        });
    }

    private void DisableAllButtons()
    {
        foreach (var button in _buttons)
        {
            // Null entries in the list are skipped.
            if (button != null)
            {
                button.enabled = false;
            }
        }
    }
}
