/*
 * Four layers with the same order and values as ScenarioLayer.
 */
using System;
using Core.Arch;
using UnityEngine;
using Core.Objects.Classes;


namespace Core.Objects.Scripts.VariableScripts
{
	public enum BackgroundType
	{
		Background,
		Midground,
		PlayerImage,
		Foreground
	}
}
