// Stand-in for UnityEngine's AudioSource (silent: playing lasts the clip's length in real time).
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _endTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => _playing && clip != null && (loop || Time.unscaledTime < _endTime) && isActiveAndEnabled;

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _endTime = Time.unscaledTime + clip.length;
        }

        public void Stop()
        {
            _playing = false;
        }

        // The speakers' stand-in: a playing clip is listed on its object's line of the screen.
        protected internal override string Describe() => isPlaying ? "[Audio " + clip.name + (loop ? " loop]" : "]") : null;
    }
}
