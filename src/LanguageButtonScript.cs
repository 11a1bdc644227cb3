/*
 * Component that holds one public, serialized Language value on its GameObject.
 */
using Core.Arch;
using Core.ScriptableObjects;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rewired;


public class LanguageButtonScript : MonoBehaviour
{
    public Language Language;
}
