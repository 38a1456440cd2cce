/*
 * When an item's collider enters the trigger, the building ferments grape juice or kiwi juice into
 * a new item type and moves the item to the output point. It picks the better product only if the
 * matching upgrade is unlocked. The handler is registered once in Start.
 */
using Fruitomation.Game.Items;
using Fruitomation.Global;
using UnityEngine;

namespace Fruitomation.Game
{
    public class FermenterBuilding : Building
    {
        [Header("Fermenter Specific")]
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
                // example, grape juice without the Wine upgrade becomes grape vinegar.
                behaviour.CurrentType = behaviour.CurrentType switch
                {
                    ItemType.GrapeJuice => UpgradeManager.Is(BasicUpgrade.Wine) ? ItemType.Wine : ItemType.GrapeVinegar,
                    ItemType.KiwiJuice => UpgradeManager.Is(BasicUpgrade.KiwiVinegar) ? ItemType.KiwiVinegar : ItemType.KiwiGreenSludge,
                    _ => behaviour.CurrentType,
                };

                behaviour.transform.position = OutputLocation.position;
                behaviour.SendToTheGhostRealm();
            }, TriggerType.Enter);
        }
    }
}
