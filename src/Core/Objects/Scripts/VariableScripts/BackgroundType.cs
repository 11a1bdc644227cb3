using System;
using Core.Arch;
using Core.Objects.ScriptableObjects;
using UnityEngine;
using Console = Core.Arch.Scripts.Console;
using Core.Objects.Classes;


namespace Core.Objects.Scripts.VariableScripts
{
	/// <summary>
	/// Same members in the same order as ScenarioLayer.
	/// </summary>
	public enum BackgroundType
	{
		Background,
		Midground,
		PlayerImage,
		Foreground
	}
}
