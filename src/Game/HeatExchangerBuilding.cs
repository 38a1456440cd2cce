/*
 * When an item's collider enters the trigger, the building changes the type of apple slices,
 * grapes, banana slices, mushed banana or mushed pitaya in place. It gives the upgraded product
 * only if that product's upgrade is unlocked. Unlike the fermenter and grinder, it neither moves
 * the item nor passes it on, so the item keeps its position.
 */
using Fruitomation.Game.Items;
using Fruitomation.Global;
using UnityEngine;

namespace Fruitomation.Game
{
    public class HeatExchangerBuilding : Building
    {
        [Header("Heat Exchanger Specific")]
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

                // For example, a grape becomes raisins with the Raisins upgrade and the rehydrate
                // type without it. All other types are left unchanged.
                behaviour.CurrentType = behaviour.CurrentType switch
                {
                    ItemType.AppleSlices => UpgradeManager.Is(BasicUpgrade.DriedAppleSlices) ? ItemType.DriedAppleSlices : ItemType.RehydratedApple,
                    ItemType.Grape => UpgradeManager.Is(BasicUpgrade.Raisins) ? ItemType.Raisins : ItemType.Rehydrate,
                    ItemType.BananaSlices => UpgradeManager.Is(BasicUpgrade.DriedBananaSlices) ? ItemType.DriedBananaSlices : ItemType.RehydratedBanana,
                    ItemType.MushedBanana => UpgradeManager.Is(BasicUpgrade.BananaIceCream) ? ItemType.BananaIceCream : ItemType.FrozenMushedBanana,
                    ItemType.MushedPitaya => UpgradeManager.Is(BasicUpgrade.PitayaIceCream) ? ItemType.PitayaIceCream : ItemType.FrozenMushedPitaya,
                    _ => behaviour.CurrentType,
                };
            }, TriggerType.Enter);
        }
    }
}
