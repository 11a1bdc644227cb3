/*
 * Plays the Animator state named in AnimationToPlay on this object, looking the Animator up on
 * each call.
 */
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class AnimationPlayTrigger : MonoBehaviour
    {
        private Animator anim;
        public string AnimationToPlay;

        public void PlayAnimation()
        {
            anim = GetComponent<Animator>();
            anim.Play(AnimationToPlay);
        }
    }
}
