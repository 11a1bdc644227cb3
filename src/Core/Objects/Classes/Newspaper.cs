using System.Collections.Generic;

namespace Core.Objects.Classes
{
    /// <summary>
    /// The lines of one newspaper, gathered from Ink until the paper is shown. NewspaperController
    /// marks it played when the player puts it down.
    /// </summary>
    public class Newspaper
    {
        public readonly List<string> Strings = new List<string>();
        public bool WasPlayed;

        public void AddTo(string text)
        {
            Strings.Add(text);
        }

        public int StringCount()
        {
            return Strings.Count;
        }
    }
}
