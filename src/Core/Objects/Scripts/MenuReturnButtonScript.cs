/*
 * Closes a menu by telling the assigned FadeScript to fade out.
 */
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class MenuReturnButtonScript : MonoBehaviour
    {
        public FadeScript Fade;
        
        public void CloseMenu()
        {   
            Fade.FadeOut();
        }
    }
}
