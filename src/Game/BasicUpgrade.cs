/*
 * Enumerates the upgrades the player can unlock. UpgradeManager stores and checks them, and
 * FruitSpawner adds a fruit to its spawn pool only when that fruit's upgrade here is unlocked.
 * Apple is unlocked on every start.
 */
using System;
// ReSharper disable InconsistentNaming

namespace Fruitomation.Game
{
	/// <summary>
	/// Upgrades
	/// </summary>
	[Serializable]
	public enum BasicUpgrade
	{
		/// <summary>
		/// UpgradeManager saves unlocks through JsonUtility, which writes enums as their numbers,
		/// so changing these values changes what saved files mean.
		/// </summary>
		Grapes = 0,
		Bananas = 1,
		Kiwi = 2,
		Mangoes = 3,
		Durian = 4,
		BuddhasHand = 5,
		Pitayas = 6,
		
		// x1.1
		AppleSlices = 7,
		DriedAppleSlices = 8,
		AppleJuice = 9,
		GrapeJuice = 10,
		Wine = 11,
		Raisins = 12,
		DriedFruitSelection = 13,
		
		// x1.2
		BananaSlices = 14,
		DriedBananaSlices = 15,
		BananaBacon = 16,
		BananaPeeler = 17,
		
		KiwiPresser = 18,
		KiwiSeedOil = 19,
		KiwiVinegar = 20,
		
		AppleMangoJuice = 21,
		SlicedKiwi = 22,
		
		BananaIceCream = 23,
		
		MangoJuice = 24,
		MangoSlices = 25,
		
		// x1.3
		SpicedBananaIceCream = 26,
		DurianPowder = 27,
		DurianSlices = 28,
		ExoticFruitSelection = 29,
		BuddhasHandSlices = 30,
		PitayaPeeler = 31,
		PitayaFoodDye = 32,
		PitayaIceCream = 33,
		SpicedPitayaIceCream = 34,
		
		// Special item
		Apple = 35
	}
}
