using PashaBibko.Pacore.Attributes;

namespace Fruitomation.Global
{
	/// <summary>
	/// Used for optimisation
	/// </summary>
	public enum GameState
	{
		/// <summary>
		/// Fruit only spawns and survives in Simulation. Every other state destroys items.
		/// </summary>
		Simulation,
		BuildingMenu,
		Building,
		UpgradeMenu,
		MainMenu,
		Editing,
		Default
	}
}
