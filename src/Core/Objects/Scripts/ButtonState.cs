/*
 * Three button states: Disabled (0), Enabled (1) and Pressed (2).
 */
using System;
using Core.Arch;
using UnityEngine;
using Core.Objects.Classes;


namespace Core.Objects.Scripts
{
	public enum ButtonState
	{
		Disabled,
		Enabled,
		Pressed
	}
}
