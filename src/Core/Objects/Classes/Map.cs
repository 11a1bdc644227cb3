using System.Collections.Generic;
using UnityEngine;

namespace Core.Objects.Classes
{
    /// <summary>
    /// The locations of one story. A location's id is its place in the list counted from 1, so the
    /// first location is always id 1.
    /// </summary>
    [CreateAssetMenu(fileName = "New Map", menuName = "Location/Map")]
    public class Map : ScriptableObject
    {
        public List<Location> Locations = new List<Location>();

        public Location ReturnLocationOfName(string name)
        {
            return Locations.Find(location => location != null && location.Name == name);
        }

        public Location ReturnLocationOfId(int id)
        {
            return id >= 1 && id <= Locations.Count ? Locations[id - 1] : null;
        }
    }
}
