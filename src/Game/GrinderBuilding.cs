/*
 * When an item's collider enters the trigger, the building grinds durian or kiwi seeds into a new
 * item type and moves the item to the output point. It picks the upgraded product only if the
 * matching upgrade is unlocked. The handler is registered once in Start.
 */
using Fruitomation.Game.Items;
using Fruitomation.Global;
using UnityEngine;

namespace Fruitomation.Game
{
    public class GrinderBuilding : Building
    {
        [Header("Grinder Specific")]
        [SerializeField]
        private RectTransform OutputLocation;

        [SerializeField]
        private TriggerDetector Trigger;

        private void Start()
        {
            Trigger.SetAction((Collider2D other) =>
            {
                // The item component is looked up on the collider's parent, so colliders that do
                // not sit under an item object are ignored.
                if (!other.transform.parent.TryGetComponent<ItemBehaviour>(out var behaviour))
                {
                    return;
                }

                // Any other item type keeps its type but is still moved and passed on below. For
                // example, durian without the DurianPowder upgrade becomes crushed durian.
                behaviour.CurrentType = behaviour.CurrentType switch
                {
                    ItemType.Durian => UpgradeManager.Is(BasicUpgrade.DurianPowder) ? ItemType.DurainPowder : ItemType.CrushedDurian,
                    ItemType.KiwiSeeds => UpgradeManager.Is(BasicUpgrade.KiwiSeedOil) ? ItemType.KiwiSeedOil : ItemType.GroundKiwiSeeds,
                    _ => behaviour.CurrentType,
                };

                behaviour.transform.position = OutputLocation.position;
                behaviour.SendToTheGhostRealm();
            }, TriggerType.Enter);
        }
    }
}
