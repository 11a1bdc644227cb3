using Core.Objects.Classes;
using UnityEngine.Serialization;

namespace Core.Arch.Enums
{
    /// <summary>
    /// 'Returned' from generation, contains either the generated Location or Postcard,
    /// or the reason the generation failed.
    /// </summary>
    public class GenerationResult
    {
        public Postcard Postcard;
        /// <summary>
        /// Keeps data saved under the older field name loading into this one.
        /// </summary>
        [FormerlySerializedAs("Scenario")] public Location Location;
        public Was Was;

        public GenerationResult() { }

        public GenerationResult(Location s)
        {
            Location = s;
            Was = Was.Success;
        }
        
        public GenerationResult(Postcard p)
        {
            Postcard = p;
            Was = Was.Success;
        }

        /// <summary>
        /// Postcard is left null as well, so callers check Was before reading a result.
        /// </summary>
        public GenerationResult(Was r)
        {
            Location = null;
            Was = r;
        }
    }
}
