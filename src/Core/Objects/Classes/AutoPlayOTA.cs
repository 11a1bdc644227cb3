using System.Text;

namespace Core.Objects.Classes
{
    /// <summary>
    /// The automated player's record that AutoPlayReporting writes into its reports: the index of
    /// the action it is on and the log of what it has played.
    /// </summary>
    public class AutoPlayOTA
    {
        public int activeIndex;
        public StringBuilder playDataSB = new StringBuilder();
    }
}
