/*
 * On enable, pushes the inspector's act number and route list into the shared DataModel and then
 * refreshes and shows the map controller.
 */
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Models;
using Core.Objects.Classes;
using Core.Control.Controllers;
using UnityEngine;

public class MapControllerDebugMethods : MonoBehaviour
{
  public List<Route> currentPotentialRoutes;
  public MapController myController;
  public int currentAct;
  
  private void OnEnable()
  {
    // Makes a bare camera whenever Camera.current is null at enable time. Enabling again while it
    // is still null adds another camera.
    if (Camera.current == null) // If no camera exists already, create a temporary one
    {
      new GameObject("Camera").AddComponent<Camera>();
    }
    // Set before UpdateMap so the refresh sees these values.
    DataModel.Instance.CurrentAct = currentAct;
    DataModel.Instance.PotentialRoutes = currentPotentialRoutes;
    myController.UpdateMap(null);
    myController.gameObject.SetActive(true);
  }
}
