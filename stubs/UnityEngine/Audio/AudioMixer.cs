// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup (stores exposed values; groups by name).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private Dictionary<string, float> _values = new Dictionary<string, float>();
        private List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        private bool _anyGroup;

        // The mixer with its groups ("Master", "Master/Music", ...); an empty list means any asked group exists.
        public AudioMixer(params string[] groupPaths)
        {
            _anyGroup = groupPaths.Length == 0;
            foreach (string path in groupPaths)
            {
                _groups.Add(new AudioMixerGroup(this, path));
            }
        }

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);

        // Groups whose path contains the sub-path, as Unity matches.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = _groups.Where(g => g._path.Contains(subPath)).ToArray();
            if (found.Length == 0 && _anyGroup && !string.IsNullOrEmpty(subPath))
            {
                var group = new AudioMixerGroup(this, subPath);
                _groups.Add(group);
                found = new[] { group };
            }
            return found;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal readonly string _path;

        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            _path = path;
            int slash = path.LastIndexOf('/');
            name = slash >= 0 ? path.Substring(slash + 1) : path;
        }

        public AudioMixer audioMixer { get; }
    }
}
