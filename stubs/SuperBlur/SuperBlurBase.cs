// Stand-in for the SuperBlur plug-in's blur components: they hold their settings and draw nothing.
using UnityEngine;

namespace SuperBlur
{
    public class SuperBlurBase : MonoBehaviour
    {
        /// <summary>How much of the blur shows, 0..1.</summary>
        public float interpolation = 1f;
    }

    public class SuperBlur : SuperBlurBase
    {
    }

    public class SuperBlurFast : SuperBlurBase
    {
    }
}
