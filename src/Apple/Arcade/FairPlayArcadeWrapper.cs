/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace Apple.Arcade
{
    public class FairPlayArcadeWrapper : MonoBehaviour
    {
    }
}
