/*
 * Implements the drop and pointer enter/exit handler interfaces so the UI event system delivers
 * those events here; every handler body is empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.Objects.Scripts
{
    public class PanelScript : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private void Awake()
        {
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnDrop(PointerEventData eventData)
        {
        }
    }
}
