// Stand-in for UnityEngine.Video (VideoPlayer plays its clip for the clip's length, then raises loopPointReached).
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        // A placeholder clip lasting the given seconds (video is not shipped).
        public VideoClip(double length = 1.0)
        {
            this.length = length;
        }

        public double length { get; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private static readonly List<VideoPlayer> _playing = new List<VideoPlayer>();

        private float _startTime;
        private Texture _texture;

        static VideoPlayer()
        {
            PlayerLoop.EngineUpdate += Tick;
            PlayerLoop.Reset += () => _playing.Clear();
        }

        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;

        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public Texture texture
        {
            get
            {
                if (!isPrepared)
                {
                    return null;
                }
                return _texture ?? (_texture = new Texture { name = clip != null ? clip.name : "VideoTexture" });
            }
        }

        public void Prepare()
        {
            if (isPrepared)
            {
                return;
            }
            // Preparing finishes at once and prepareCompleted is raised within this call, while
            // Unity prepares asynchronously and raises the event later.
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            Prepare();
            isPlaying = true;
            _startTime = Time.unscaledTime;
            if (!_playing.Contains(this))
            {
                _playing.Add(this);
            }
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            _playing.Remove(this);
        }

        private static void Tick()
        {
            foreach (var player in _playing.ToArray())
            {
                if (!player || !player.isActiveAndEnabled)
                {
                    _playing.Remove(player);
                    if ((object)player != null)
                    {
                        player.isPlaying = false;
                    }
                    continue;
                }
                // A player without a clip counts as length 0 and so reaches its loop point on the
                // next update, while Unity does not play a player with no source.
                double length = player.clip != null ? player.clip.length : 0.0;
                if (Time.unscaledTime - player._startTime < length)
                {
                    continue;
                }
                if (player.isLooping)
                {
                    player._startTime = Time.unscaledTime;
                }
                else
                {
                    player.isPlaying = false;
                    _playing.Remove(player);
                }
                player.loopPointReached?.Invoke(player);
            }
        }
    }
}
