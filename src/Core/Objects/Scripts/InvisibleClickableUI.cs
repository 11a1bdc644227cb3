/*
 * A Text subclass whose Awake adds nothing beyond the base Text setup.
 */
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class InvisibleClickableUI : Text
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
