/*
 * A MonoBehaviour with no members, so attaching it adds only the component itself.
 */
using Core.Arch;
using Core.Arch.Managers;
using Core.Arch.Models;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class PostcardPanelsScript : MonoBehaviour
    {
    }
}
