using System;
using Core.Arch;
using Core.Objects.ScriptableObjects;
using UnityEngine;
using Console = Core.Arch.Scripts.Console;
using Core.Objects.Classes;


namespace Core.Objects.Scripts
{
	/// <summary>
	/// Interaction state of a button.
	/// </summary>
	public enum ButtonState
	{
		Disabled,
		Enabled,
		Pressed
	}
}
