/*
 * Lists buildings that UpgradeManager can unlock. None always counts as unlocked and cannot itself
 * be unlocked.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace Fruitomation.Game
{
	/// <summary>
	/// Unlocks
	/// </summary>
	[Serializable]
	public enum BuildingUnlock
	{
		None,
		
		[Preserve] Floor,
		[Preserve] Fan,
		[Preserve] Alternator,
		[Preserve] HeatExchanger,
		[Preserve] Grinder,
		[Preserve] Mixer,
		[Preserve] Fermenter,
		[Preserve] Peeler
	}
}
