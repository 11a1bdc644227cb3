/*
 * Moves a stamp image between two anchor layouts to follow a UI toggle's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrototypeStampScript : MonoBehaviour
{
   public Image StampImage;

   public void HandleIncomingEventFromToggle()
   {
      Debug.Log(GetComponent<Toggle>().isOn);
      // Needs a Toggle on this GameObject. On picks TempJumpUp and off picks TempJumpDown.
      if(GetComponent<Toggle>().isOn)
      {
        TempJumpUp();
      }
      else
      {
         TempJumpDown();
      }
   }

   public void TempJumpUp()
   {
      // Anchors span the whole parent, so with zero offsets the stamp fills it.
      StampImage.GetComponent<RectTransform>().anchorMin = new Vector2(0,0);
      StampImage.GetComponent<RectTransform>().anchorMax = new Vector2(1,1);
   }

   public void TempJumpDown()
   {
      // The anchors are moved down by half the parent's height, so the lower half of the stamp
      // sits below the parent.
      StampImage.GetComponent<RectTransform>().anchorMin = new Vector2(0,-0.5f);
      StampImage.GetComponent<RectTransform>().anchorMax = new Vector2(1,0.5f);
   }
}
