/*
 * Gives a UI button a public method that quits the running application.
 */
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class QuitButtonScript : MonoBehaviour
    {
        void Awake()
        {
        }

        public void QuitApplication()
        {
            Application.Quit();
        }
    }
}
