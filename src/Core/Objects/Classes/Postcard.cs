using System.Collections.Generic;
using Ink.Runtime;

namespace Core.Objects.Classes
{
    /// <summary>
    /// The postcard being written: its text arrives in branches, the stamps hold the current Ink
    /// choices, and FinalChoice is the (@Complete) choice that sends it.
    /// </summary>
    public class Postcard
    {
        /// <summary>
        /// Each new postcard takes the next index, so the field report can tell postcards apart.
        /// Starting a game sets it to -1, so the first postcard is 0.
        /// </summary>
        public static int CurrentPostcardIndex = -1;

        public bool Opened;
        public Choice FinalChoice;
        public List<Stamp> Stamps = new List<Stamp>();

        private readonly List<Branch> _branches = new List<Branch>();

        public Postcard(bool opened)
        {
            Opened = opened;
            CurrentPostcardIndex++;
        }

        public void AddBranch(string text)
        {
            _branches.Add(new Branch(text, null));
        }

        /// <summary>
        /// Returns the branches not yet shown, in the order added, and marks them played, so each
        /// branch is returned once.
        /// </summary>
        public List<Branch> ReturnUnplayedBranches()
        {
            List<Branch> unplayed = _branches.FindAll(branch => !branch.WasPlayed);
            foreach (var branch in unplayed)
            {
                branch.WasPlayed = true;
            }

            return unplayed;
        }
    }
}
