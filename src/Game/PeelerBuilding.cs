/*
 * A building that peels fruit passing through its trigger. With the matching upgrade unlocked, a
 * banana or pitaya becomes its mushed form and a skin item is spawned. Every item found on the
 * collider's parent, changed or not, is then moved to the output location together with any skin.
 */
using Fruitomation.Game.Items;
using UnityEngine;

namespace Fruitomation.Game
{
    public class PeelerBuilding : Building
    {
        [Header("Grinder Specific")]
        [SerializeField] private RectTransform OutputLocation;
        [SerializeField] private TriggerDetector Trigger;

        private void Start()
        {
            Trigger.SetAction(other =>
            {
                if (!other.transform.parent.TryGetComponent<ItemBehaviour>(out var behaviour))
                {
                    return;
                }

                // Stays null unless a skin was spawned, which the check after the switch relies
                // on.
                ItemBehaviour spawned = null;
                switch (behaviour.CurrentType)
                {
                    case ItemType.Banana:
                        //Get peels, set type to mushed banana
                        if (UpgradeManager.Is(BasicUpgrade.BananaPeeler)) 
                        {
                            // Spawned without a position; it is placed at the output along with
                            // the fruit below.
                            spawned = FruitSpawner.SpawnItem(ItemType.BananaSkin);
                            behaviour.CurrentType = ItemType.MushedBanana;
                        }
                        break;

                    case ItemType.Pitaya:
                        //Get peels, set type to mushed pitaya
                        if (UpgradeManager.Is(BasicUpgrade.PitayaPeeler))
                        {
                            spawned = FruitSpawner.SpawnItem(ItemType.PitayaSkin);
                            behaviour.CurrentType = ItemType.MushedPitaya;
                        }
                        break;

                    default:
                        // Other types, and a banana or pitaya without its upgrade, keep their type
                        // but are still moved to the output below.
                        behaviour.CurrentType = behaviour.CurrentType;
                        break;
                }

                // Move
                behaviour.transform.position = OutputLocation.position;
                behaviour.SendToTheGhostRealm();

                if (spawned is not null)
                {
                    spawned.transform.position = OutputLocation.position;
                    spawned.SendToTheGhostRealm();
                }
            }, TriggerType.Enter);
        }
    }
}
