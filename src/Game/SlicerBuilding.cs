/*
 * A building that slices whole fruit as it enters its trigger and runs its animation only during
 * the simulation. The item found on the collider's parent changes type in place and is not moved,
 * so it keeps its path.
 */
using Fruitomation.Game.Items;
using UnityEngine;

namespace Fruitomation.Game
{
    public class SlicerBuilding : Building
    {
        [Header("Slicer Specific Items")]
        [SerializeField] private TriggerDetector TriggerDetector;
        [SerializeField] private Animator SlicerAnimator;

        private void Start()
        {
            TriggerDetector.SetAction(other =>
            {
                if (!other.transform.parent.TryGetComponent<ItemBehaviour>(out var behaviour))
                {
                    return;
                }

                //Set item to shrunken item
                behaviour.CurrentType = behaviour.CurrentType switch
                {
                    ItemType.Apple => UpgradeManager.Is(BasicUpgrade.AppleSlices) ? ItemType.AppleSlices : ItemType.Apple,
                    ItemType.Banana => UpgradeManager.Is(BasicUpgrade.BananaSlices) ? ItemType.BananaSlices : ItemType.Banana,
                    ItemType.Kiwi => UpgradeManager.Is(BasicUpgrade.SlicedKiwi) ? ItemType.SlicedKiwi : ItemType.Kiwi,
                    ItemType.Mango => UpgradeManager.Is(BasicUpgrade.MangoSlices) ? ItemType.MangoSlices : ItemType.Mango,
                    ItemType.Durian => UpgradeManager.Is(BasicUpgrade.DurianSlices) ? ItemType.DurianSlices : ItemType.Durian,
                    ItemType.BuddhasHand => UpgradeManager.Is(BasicUpgrade.BuddhasHandSlices) ? ItemType.BuddhasHandSlices : ItemType.BuddhasHand,
                    _ => behaviour.CurrentType,
                };
            }, TriggerType.Enter);
        }

        private void Update()
        {
            if (Global.GameStateController.Is(Global.GameState.Simulation))
            {
                // Speed 0 marks a stopped animator, so the clip is restarted once on entering the
                // simulation and frozen at its start once on leaving it.
                if (SlicerAnimator.speed == 0)
                {
                    SlicerAnimator.Play(0, 0, 0);
                    SlicerAnimator.speed = 1;
                }
            }
            else
            {
                if (SlicerAnimator.speed != 0)
                {
                    SlicerAnimator.Play(0, 0, 0);
                    SlicerAnimator.speed = 0;
                }
            }
        }
    }
}
