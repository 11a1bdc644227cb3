/*
 * Sets the tappable named by targetTappableName to targetTappableState. The lookup uses
 * TappableScript's background or regular name lookup depending on isTargetBackground, and if that
 * finds nothing it scans every TappableScript under this object's root and takes the first whose
 * data name matches.
 */
using Core.Arch.Enums;
using Core.Objects.Scripts;
using UnityEngine;



public class UsefulTappableAnimationFunctions : MonoBehaviour
{
    public string targetTappableName;
    public TappableStateType targetTappableState;
    public bool isTargetBackground;

    private void Start()
    {

    }

    private void Update()
    {
    }

    public void SetStateOnOtherTappable()
    {
        TappableScript tgt;
        if (isTargetBackground)
        {
            tgt = TappableScript.GetBGFromName(targetTappableName);
        }
        else
        {
            tgt = TappableScript.GetFromName(targetTappableName);
        }

        // The fallback ignores isTargetBackground and skips tappables without data; when nothing
        // matches, no state is set.
        if (tgt == null)
        {
            var tappable = transform.root.GetComponentsInChildren<TappableScript>();
            for (int i = 0; i < tappable.Length; i++)
            {
                var t = tappable[i];
                if (t.tappableData != null && t.tappableData.Name == targetTappableName)
                {
                    tgt = t;
                    break;
                }
            }
        }

        if (tgt != null)
        {
            tgt.SetState(targetTappableState);
        }
    }
}
