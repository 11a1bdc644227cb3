// Stand-in for Facepunch.Steamworks' Steamworks.Data.Achievement.
namespace Steamworks.Data
{
    public struct Achievement
    {
        private readonly string _value;

        public Achievement(string name)
        {
            _value = name;
            SteamUserStats.Know(name);
        }

        public string Identifier => _value;

        /// <summary>Whether the user has this achievement.</summary>
        public bool State => _value != null && SteamUserStats.IsAchieved(_value);

        /// <summary>Marks the achievement achieved (stored at once); false without a Steam session.</summary>
        public bool Trigger(bool apply = true)
        {
            if (!SteamClient.IsValid || _value == null)
            {
                return false;
            }
            SteamUserStats.SetAchieved(_value);
            return true;
        }
    }
}
