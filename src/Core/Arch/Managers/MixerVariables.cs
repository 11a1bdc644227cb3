using Core.Arch.Enums;

namespace Core.Arch.Managers
{
    /// <summary>
    /// Names in the master audio mixer: each AudioSourceType has a group of its own name, whose
    /// volume is the exposed parameter of that name followed by "Volume", e.g. MusicVolume.
    /// </summary>
    public class MixerVariables : Singleton<MixerVariables>
    {
        public string GetMixerNameForAudioSourceType(AudioSourceType type)
        {
            return type.ToString();
        }

        public string GetForAudioSourceType(AudioSourceType type)
        {
            return type + "Volume";
        }
    }
}
