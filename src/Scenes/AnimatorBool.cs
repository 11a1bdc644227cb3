// Stand-in for the Animator Controller asset of the tutorial prompts, whose "Animate" bool plays a prompt (Unity asset, not code).
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The part of a prompt's Animator Controller asset that a view needs to be seen: while the
    /// bool is true the controller is in a state where the target is on screen, while it is false
    /// in one where it is not.
    /// </summary>
    public class AnimatorBool : MonoBehaviour
    {
        public Animator Animator;
        public GameObject Target;
        public string Bool;

        public static void ShowWhileTrue(Animator animator, GameObject target, string parameter)
        {
            var animatorBool = animator.gameObject.AddComponent<AnimatorBool>();
            animatorBool.Animator = animator;
            animatorBool.Target = target;
            animatorBool.Bool = parameter;
            target.SetActive(false);
        }

        private void Update()
        {
            Target.SetActive(Animator.GetBool(Bool));
        }
    }
}
