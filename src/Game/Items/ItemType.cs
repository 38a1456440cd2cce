using System;
// ReSharper disable InconsistentNaming

namespace Fruitomation.Game.Items
{
	/// <summary>
	/// List of all items and their identification as an enum
	/// </summary>
	[Serializable]
	public enum ItemType
	{
		/// <summary>
		/// None is the default and is rejected by ItemInfoRegistry.Get. Numbering is implicit, so
		/// inserting entries shifts values already stored as integers.
		/// </summary>
		None,
		
		/// <summary>
		/// Actual values come from ItemInfo.Cost or the 1.1 power, not from these comments.
		/// </summary>
		Apple, // Base value
		Grape, // apple x5
		Banana, // apple x10
		Kiwi, // apple x25
		Mango, // apple x50
		Pitaya, // apple x100
		Durian, // apple x250
		BuddhasHand, // apple x625
		
		// Derivatives of apple
		// x1.1 apple
		AppleSlices,
		DriedAppleSlices,
		AppleJuice,
		
		// x1.2 apple
		GrapeJuice,
		Wine,
		Raisins,
		
		// Derivatives of banana
		// x1.1 banana
		BananaSlices,
		
		// x1.11 banana
		DriedBananaSlices,
		BananaSkin,
		MushedBanana,
		
		// x1.25 banana
		BananaBacon,
		
		BananaIceCream,

		// Derivatives of kiwi
		// x1.1 kiwi
		KiwiJuice,
		
		// x1.11 kiwi
		KiwiSeeds,
		KiwiSeedOil,
		KiwiVinegar,

		// Derivatives of mango
		// x1.1 mango
		SlicedKiwi,
		MangoJuice,
		MangoSlices,

		// Derivatives of durian
		// x1.1 durian
		DurianSlices,
		// x1.11 durian
		DurainPowder,
		
		// Derivatives of buddhas hand
		// x1.1 buddhasHand
		BuddhasHandSlices,

		// Derivatives of pitaya
		// x1.1 pitaya
		PitayaSkin,
		MushedPitaya,
		PitayaFoodDye,
		PitayaIceCream,
		
		// Mixed item
		AppleAndMangoJuice,
		
		// Base path of apples
		// x1.2 apple
		DriedFruitSelection,
		
		// x1.3 all
		ExoticFruitSelection,
		
		// Base path of bananas
		SpicedBananaIceCream,
		SpicedPitayaIceCream,

		// Made by buildings
		GrapeVinegar,
		KiwiGreenSludge,
		CrushedDurian,
		GroundKiwiSeeds,
		RehydratedApple,
		Rehydrate,
		RehydratedBanana,
		FrozenMushedBanana,
		FrozenMushedPitaya,
	}
}
