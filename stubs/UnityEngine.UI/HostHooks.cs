// Stand-in glue for Unity UI / TextMesh Pro: connects the host's click, slide, choose and type to the UI and clears the UI statics on reset.
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class UIHostHooks
    {
#pragma warning disable CA2255 // the stand-in hooks itself into the engine stand-in when loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void HookIntoHost()
        {
            Host.ClickHandler = EventSystem.HostClick;
            Host.SlideHandler = HostSlide;
            Host.ChooseHandler = HostChoose;
            Host.TypeHandler = HostType;
            PlayerLoop.Reset += ResetStatics;
        }

        // A drag of the slider's / scrollbar's handle to that value: only on an active, interactable one.
        internal static bool HostSlide(GameObject go, float value)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            var slider = go.GetComponent<Slider>();
            if (slider != null && slider.IsActive())
            {
                if (slider.IsInteractable())
                {
                    slider.value = value;
                }
                return true;
            }
            var scrollbar = go.GetComponent<Scrollbar>();
            if (scrollbar != null && scrollbar.IsActive())
            {
                if (scrollbar.IsInteractable())
                {
                    scrollbar.value = value;
                }
                return true;
            }
            return false;
        }

        // A pick from the dropdown's opened list: only on an active, interactable one.
        internal static bool HostChoose(GameObject go, int index)
        {
            var dropdown = go != null && go.activeInHierarchy ? go.GetComponent<TMP_Dropdown>() : null;
            if (dropdown == null || !dropdown.IsActive())
            {
                return false;
            }
            if (dropdown.IsInteractable())
            {
                dropdown.value = index;
            }
            return true;
        }

        // Text typed into an active, interactable input field.
        internal static bool HostType(GameObject go, string text)
        {
            var field = go != null && go.activeInHierarchy ? go.GetComponent<TMP_InputField>() : null;
            if (field == null || !field.IsActive())
            {
                return false;
            }
            if (field.IsInteractable())
            {
                field.text = text;
            }
            return true;
        }

        private static void ResetStatics()
        {
            EventSystem.ResetStatics();
            Selectable.ResetStatics();
            TMP_StyleSheet.ResetStatics();
            TMPro_EventManager.TEXT_CHANGED_EVENT.Clear();
        }
    }
}
