// Stand-in for Facepunch.Steamworks' SteamUserStats: achievements kept in a file in the cloud folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private const string AchievedFile = "steam-achievements.txt";
        private static readonly List<string> KnownNames = new List<string>();

        /// <summary>The achievements known so far: those achieved (from the file) and those named in this run.</summary>
        public static IEnumerable<Achievement> Achievements
        {
            get
            {
                // Facepunch lists the app's whole achievement set; here it holds only names read
                // from the file or given to an Achievement since the last Clear.
                return ReadAchieved().Concat(KnownNames).Distinct().Select(name => new Achievement(name)).ToList();
            }
        }

        internal static void Know(string name)
        {
            if (name != null && !KnownNames.Contains(name))
            {
                KnownNames.Add(name);
            }
        }

        internal static bool IsAchieved(string name)
        {
            return ReadAchieved().Contains(name);
        }

        internal static void SetAchieved(string name)
        {
            if (IsAchieved(name))
            {
                return;
            }
            Directory.CreateDirectory(SteamRemoteStorage.Folder);
            File.AppendAllLines(AchievedPath, new[] { name });
        }

        internal static void Clear()
        {
            KnownNames.Clear();
        }

        private static string AchievedPath => Path.Combine(SteamRemoteStorage.Folder, AchievedFile);

        private static List<string> ReadAchieved()
        {
            return File.Exists(AchievedPath) ? File.ReadAllLines(AchievedPath).Where(line => line.Length > 0).ToList() : new List<string>();
        }
    }
}
