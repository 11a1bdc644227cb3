/*
 * On Awake, sets the auto-size maximum of this object's TextMeshPro text to MaxTextSizePC and
 * lowers the minimum to match if needed; a minimum of 18 with a cap of 14 gives 14 for both.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class PlatformDependentTextSettings : MonoBehaviour
    {
        public float MaxTextSizePC;
        
        private TextMeshProUGUI textMeshProUgui;
        private void Awake()
        {
            textMeshProUgui = GetComponent<TextMeshProUGUI>();

            if (textMeshProUgui == null)
            {
                return;
            }

            textMeshProUgui.fontSizeMax = MaxTextSizePC;

            if (MaxTextSizePC < textMeshProUgui.fontSizeMin)
            {
                textMeshProUgui.fontSizeMin = MaxTextSizePC;
            }
        }
    }
}
