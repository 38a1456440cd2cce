/*
 * Names four states an upgrade can be in, from unlocked to hidden.
 */
namespace Fruitomation.UI
{
	public enum UpgradeState
	{
		Unlocked,
		Unlockable,
		Viewable,
		Hidden
	}
}
