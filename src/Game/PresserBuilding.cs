/*
 * A building that presses fruit in a chamber closed by two colliders. EffectTrigger enter and exit
 * events keep a set of the objects inside, and a stay event pulls bodies downward. The public
 * open, close and press methods act on that set: closing the top sends contained items to limbo,
 * pressing turns fruit and skins into products when their upgrades are unlocked, and opening the
 * bottom heals their limbo state. Update runs the presser animation at a fifth of normal speed in
 * the simulation state and stops it otherwise.
 */
using Fruitomation.Game.Items;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Scripting;

namespace Fruitomation.Game
{
    public class PresserBuilding : Building
    {
        [Header("Presser Specific")]
        [SerializeField] private Animator PresserAnimator;
        [SerializeField] private Collider2D TopCollider;
        [SerializeField] private Collider2D BottomCollider;
        [SerializeField] private TriggerDetector EffectTrigger;

        /// <summary>
        /// Holds the trigger collider's GameObject; the item component is looked up on its parent.
        /// </summary>
        private readonly HashSet<GameObject> CurrentContainedObjects = new();

        private void Awake()
        {
            EffectTrigger.SetAction(other => CurrentContainedObjects.Add(other.gameObject), TriggerType.Enter);
            EffectTrigger.SetAction(other => CurrentContainedObjects.Remove(other.gameObject), TriggerType.Exit);
            EffectTrigger.SetAction(other =>
            {
                if (other.transform.parent.TryGetComponent<Rigidbody2D>(out var body))
                {
                    // ForceMode2D.Force applies a continuous force of 5 on each stay callback,
                    // pulling bodies downward.
                    body.AddForce(Vector3.down * 5, ForceMode2D.Force);
                }
            }, TriggerType.Stay);
        }

        private void Update()
        {
            if (Global.GameStateController.Is(Global.GameState.Simulation))
            {
                if (PresserAnimator.speed == 0)
                {
                    PresserAnimator.Play(0, 0, 0);
                    PresserAnimator.speed = 0.2f;
                }
            }
            else
            {
                if (PresserAnimator.speed != 0)
                {
                    PresserAnimator.Play(0, 0, 0);
                    PresserAnimator.speed = 0;
                }
            }
        }

        /// <summary>
        /// Preserve keeps these methods from being stripped and UsedImplicitly marks them as called
        /// by name, so renaming one breaks whatever refers to it by that name.
        /// </summary>
        [Preserve, UsedImplicitly]
        public void OpenTop()
        {
            TopCollider.enabled = false;
        }

        [Preserve, UsedImplicitly]
        public void CloseTop()
        {
            TopCollider.enabled = true;

            // Only objects inside when the top shuts are affected.
            foreach (GameObject obj in CurrentContainedObjects)
            {
                if (!obj.transform.parent.TryGetComponent<ItemBehaviour>(out var item))
                {
                    continue;
                }

                item.SendToLimbo();
            }
        }

        [Preserve, UsedImplicitly]
        public void OpenBottom()
        {
            BottomCollider.enabled = false;

            foreach (GameObject obj in CurrentContainedObjects)
            {
                if (!obj.transform.parent.TryGetComponent<ItemBehaviour>(out var item))
                {
                    continue;
                }

                // Calls HealLimboState on each item still inside as the bottom opens.
                item.HealLimboState();
            }
        }

        [Preserve, UsedImplicitly]
        public void CloseBottom()
        {
            BottomCollider.enabled = true;
        }

        [Preserve, UsedImplicitly]
        public void Press() 
        {
            //Activates the actual press

            foreach (GameObject obj in CurrentContainedObjects.ToArray())
            {
                if (!obj.transform.parent.TryGetComponent<ItemBehaviour>(out var item))
                {
                    continue;
                }

                switch (item.CurrentType)
                {
                    case ItemType.Apple: 
                        // Each case converts only when its upgrade is unlocked; otherwise the type
                        // is assigned back unchanged, so an Apple without the AppleJuice upgrade
                        // stays an Apple.
                        item.CurrentType = UpgradeManager.Is(BasicUpgrade.AppleJuice) ? ItemType.AppleJuice : ItemType.Apple;
                        break;
                    case ItemType.Grape: 
                        item.CurrentType = UpgradeManager.Is(BasicUpgrade.GrapeJuice) ? ItemType.GrapeJuice : ItemType.Grape;
                        break;
                    case ItemType.BananaSkin: 
                        item.CurrentType = UpgradeManager.Is(BasicUpgrade.BananaBacon) ? ItemType.BananaBacon : ItemType.BananaSkin;
                        break;
                    case ItemType.Kiwi:
                        item.CurrentType = UpgradeManager.Is(BasicUpgrade.KiwiPresser) ? ItemType.KiwiJuice : ItemType.Kiwi;
                        // KiwiSeeds spawn at the press's own position for each kiwi pressed into juice.
                        if (item.CurrentType == ItemType.KiwiJuice)
                        {
                            FruitSpawner.SpawnItem(ItemType.KiwiSeeds, transform.position);
                        }
                        break;
                    case ItemType.Mango:
                        item.CurrentType = UpgradeManager.Is(BasicUpgrade.MangoJuice) ? ItemType.MangoJuice : ItemType.Mango;
                        break;
                    case ItemType.PitayaSkin:
                        item.CurrentType = UpgradeManager.Is(BasicUpgrade.PitayaFoodDye) ? ItemType.PitayaFoodDye : ItemType.PitayaSkin;
                        break;
                    default:
                        item.CurrentType = item.CurrentType;
                        break;
                }
            }
        }
    }
}
