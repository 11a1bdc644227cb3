/*
 * Keeps gamepad focus on the story select screen. On enable it selects the story A button and
 * looks up the postcards menu item, which gets focus back on disable. When any Rewired button is
 * pressed while nothing is selected, Update gives focus to the OK button if the confirmation is
 * open, otherwise to story A.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Core.Objects.Scripts
{
    public class StorySelectNavigation : MonoBehaviour
    {
        [SerializeField]
        private StorySelectPresenter _storySelectPresenter;
        [SerializeField]
        private Button _storyAButton;
        [SerializeField]
        private Button _storyBButton;

        private GameObject _menuPostcard;
        private GameObject _confirmationOk;

        private Player _player; // Rewired Player

        void Awake()
        {
            _player = ReInput.players.GetPlayer(0);
        }
        private void OnEnable()
        {
            // Found by name, so a renamed object leaves this null and OnDisable then skips the
            // handoff.
            _menuPostcard = GameObject.Find("MenuItem_PostCards");
            EventSystem.current.SetSelectedGameObject(_storyAButton.gameObject);
        }

        private void OnDisable()
        {
            if(_menuPostcard)
                EventSystem.current.SetSelectedGameObject(_menuPostcard);
        }

        // Update is called once per frame
        void Update()
        {
            if (_player.GetAnyButton() && EventSystem.current.currentSelectedGameObject == null)

        {



            if (_storySelectPresenter.IsConfirmationOpen)
            {
                _confirmationOk = GameObject.Find("OK");
                EventSystem.current.SetSelectedGameObject(_confirmationOk);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(_storyAButton.gameObject);
            }
        }
        }

    }
}
