// Stand-in for the Animator Controller assets that show and hide popups (Unity assets, not code).
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The part of an Animator Controller asset a view needs to be seen: a "show" trigger moves to
    /// a state where the target is on screen and a "hide" trigger to one where it is not. The
    /// trigger is consumed as the controller's transition would consume it.
    /// </summary>
    public class AnimatorStates : MonoBehaviour
    {
        public Animator Animator;
        public GameObject Target;
        public string ShowTrigger;
        public string HideTrigger;

        public static void ShowOnTrigger(Animator animator, GameObject target, string show, string hide)
        {
            var states = animator.gameObject.AddComponent<AnimatorStates>();
            states.Animator = animator;
            states.Target = target;
            states.ShowTrigger = show;
            states.HideTrigger = hide;
            target.SetActive(false);
        }

        private void Update()
        {
            if (Animator.IsTriggerSet(ShowTrigger))
            {
                Animator.ResetTrigger(ShowTrigger);
                Target.SetActive(true);
            }

            if (Animator.IsTriggerSet(HideTrigger))
            {
                Animator.ResetTrigger(HideTrigger);
                Target.SetActive(false);
            }
        }
    }
}
