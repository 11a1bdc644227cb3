/*
 * Hides the mouse cursor when player 0 presses any Rewired button and shows it again on horizontal
 * mouse movement. The movement check runs second, so it wins when both happen in the same frame.
 */
using UnityEngine;
using Rewired;

namespace Core.Objects.Scripts
{
    public class CursorHide : MonoBehaviour
    {
        #region Variables

        private Player _player;

        /// <summary>
        /// Only the X axis is read, so purely vertical motion does not show the cursor.
        /// </summary>
        private static bool _mouseMoved => Input.GetAxis("Mouse X") < 0f || Input.GetAxis("Mouse X") > 0f;

        #endregion

        #region UnityCallbacks

        private void Start()
        {
            _player = ReInput.players.GetPlayer(0);
        }

        private void Update()
        {
            if (_player.GetAnyButtonDown())
            {
                Cursor.visible = false;
            }
            if (_mouseMoved)
            {
                Cursor.visible = true;
            }
        }

        #endregion
    }
}
