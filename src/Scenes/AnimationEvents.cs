// Stand-in for the animation clips' Animation Events and the objects they bring in and take out (Unity assets, not code).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The part of an animation clip a view needs: when its animator enters the clip's state, the
    /// object the clip brings in is shown and the clip's start events call their methods on the
    /// animator's object; after the clip's length its end events are called and the object it takes
    /// out is hidden. The animator then goes back to idle, so the same state can be played again.
    /// </summary>
    public class AnimationEvents : MonoBehaviour
    {
        public const string Idle = "Idle";

        [Serializable]
        public class Clip
        {
            public string State;
            public float Length;
            public GameObject Shows;
            public GameObject Hides;
            public string[] AtStart;
            public string[] AtEnd;
        }

        public Animator Animator;
        public List<Clip> Clips = new List<Clip>();

        private Clip _playing;
        private float _time;

        /// <summary>Watches an animator from a holder that stays active (the animator's object by default).</summary>
        public static AnimationEvents Watch(Animator animator, GameObject holder = null)
        {
            var events = (holder ?? animator.gameObject).AddComponent<AnimationEvents>();
            events.Animator = animator;
            return events;
        }

        public AnimationEvents Add(string state, float length, GameObject shows, GameObject hides, string[] atStart, params string[] atEnd)
        {
            Clips.Add(new Clip { State = state, Length = length, Shows = shows, Hides = hides, AtStart = atStart ?? new string[0], AtEnd = atEnd });
            return this;
        }

        private void Update()
        {
            if (!Animator.enabled)
            {
                return;
            }

            var clip = Clips.Find(c => c.State == Animator.currentState);
            if (clip != _playing)
            {
                _playing = clip;
                _time = 0f;
                if (clip == null)
                {
                    return;
                }
                if (clip.Shows != null)
                {
                    clip.Shows.SetActive(true);
                }
                Call(clip.AtStart);
            }

            if (_playing == null)
            {
                return;
            }
            _time += Time.unscaledDeltaTime;
            if (_time >= _playing.Length)
            {
                var done = _playing;
                _playing = null;
                Animator.Play(Idle);
                Call(done.AtEnd);
                if (done.Hides != null)
                {
                    done.Hides.SetActive(false);
                }
            }
        }

        /// <summary>As an Animation Event: the method of that name on each script of the animator's object.</summary>
        private void Call(string[] methods)
        {
            foreach (var method in methods)
            {
                foreach (var script in Animator.GetComponents<MonoBehaviour>())
                {
                    script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(script, null);
                }
            }
        }
    }
}
