/*
 * Selects which TriggerDetector callback an action is registered to.
 */
namespace Fruitomation.Game
{
	public enum TriggerType
	{
		Enter,
		Stay,
		Exit
	}
}
