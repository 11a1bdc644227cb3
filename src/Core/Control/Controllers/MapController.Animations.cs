using Core.Arch.Models;
using Core.Objects.Scripts;

namespace Core.Control.Controllers
{
    public partial class MapController
    {
        /// <summary>
        /// Marks the location markers of the loaded map: the one for the player's location shows
        /// the player there, the others show no route taken.
        /// </summary>
        private void CheckForAnimations()
        {
            if (MapLocationMarker.Instances == null || DataModel.Instance.AtLocation == null)
            {
                return;
            }

            foreach (var marker in MapLocationMarker.Instances)
            {
                if (marker.Location != null && marker.Location.Name == DataModel.Instance.AtLocation.Name)
                {
                    marker.SetPlayerHere();
                }
                else
                {
                    marker.SetNotTaken();
                }
            }
        }
    }
}
