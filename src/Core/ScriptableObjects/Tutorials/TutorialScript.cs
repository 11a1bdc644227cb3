/*
 * Scene-side half of a tutorial: it registers its TutorialInstance with the manager on enable and
 * reports it finished on disable. It counts down the instance's Timer in whole seconds. If the
 * tutorial is still Listening when the countdown ends, it sets the tutorial to Animating and
 * raises the Animator's "Animate" bool. The manager calls StartTimer, ResetTimer and KillTimer
 * through the actions it stores on the instance.
 */
using System.Collections;
using Core.Arch;
using Core.Control.Directors;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.ScriptableObjects.Tutorials
{
    public class TutorialScript : MonoBehaviour
    {
        [Required]
        public Animator TutorialAnimator;
        [Required]
        public TutorialInstance Tutorial;
        
        private void OnEnable()
        {
            // Registration is skipped when the director has no manager asset.
            if (MainDirector.Instance.TutorialManager)
            {
                MainDirector.Instance.TutorialManager.RegisterForPlay(this);
            }
        }

        private void OnDisable()
        {
            if (MainDirector.Instance.TutorialManager)
            {
                MainDirector.Instance.TutorialManager.RegisterAsFinished(this);
            }
        }

        public bool IsEnabled()
        {
            // activeSelf reads only this object's own flag, not whether its parents are active.
            return gameObject.activeSelf;
        }
        
        public void StartTimer()
        {
            Tutorial.Timer = Tutorial.SecondsBeforeShowing;
            if (gameObject != null && gameObject.activeInHierarchy)
            {
                StartCoroutine(RunTimer());
            }
        }
        
        public void ResetTimer()
        {
            if (Tutorial.State <= TutorialState.Backlog)
            {
                EndAnimation();
            }

            // A coroutine is only started if the previous countdown had already reached 0, so a
            // still-running one simply picks up the refreshed value; one still in its last wait
            // is stopped first.
            var hasExpired = Tutorial.Timer <= 0;
            
            Tutorial.Timer = Tutorial.SecondsBeforeShowing;
            
            if (hasExpired && gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(RunTimer());
            }
        }

        public void KillTimer()
        {
            // Stops the countdown and sets Timer to 0, so a later ResetTimer treats it as expired
            // and starts a new coroutine.
            StopAllCoroutines();
            Tutorial.Timer = 0;
            if (Tutorial.State <= TutorialState.Backlog)
            {
                EndAnimation();
            }
        }

        private IEnumerator RunTimer()
        {
            // Each decrement comes before a one-second wait. With 3 seconds before showing, the
            // timer goes 3→2, 2→1, 1→0 with a wait after each, so the state check comes about
            // three seconds later.
            while (Tutorial.Timer > 0)
            {
                Tutorial.Timer--;
                yield return new WaitForSeconds(1);
            }
            
            // If the tutorial has left Listening in the meantime, nothing is shown.
            if (Tutorial.State == TutorialState.Listening)
            {
                RequestStartAnimation();
            }
        }

        private void RequestStartAnimation()
        {
            if (!gameObject.activeSelf || TutorialAnimator == null)
            {
                return;
            }

            Tutorial.State = TutorialState.Animating;
            TutorialAnimator.SetBool("Animate", true);
        }

        public void EndAnimation()
        {
            if (!gameObject.activeSelf || TutorialAnimator == null)
            {
                return;
            }

            TutorialAnimator.SetBool("Animate", false);
        }
    }
}
