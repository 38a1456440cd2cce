/*
 * A building that stores incoming items and combines them into products during play. Its trigger
 * swallows an entering item if the mixer holds fewer than 50 items in total and fewer than 5 of
 * that type, and otherwise moves the item to the output. Each Update in the simulation state
 * consumes one of each ingredient for every unlocked recipe whose ingredients are all present,
 * then spawns the product at the output. Leaving the simulation empties the store.
 */
using Fruitomation.Game.Items;
using PashaBibko.Pacore.Attributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fruitomation.Game
{
    public class MixerBuilding : Building
    {
        private struct Recipe
        {
            public BasicUpgrade Requirement;
            public ItemType[] Ingredients;
            public ItemType Product;

            public Recipe(BasicUpgrade requirement, ItemType[] ingredients, ItemType product)
            {
                Requirement = requirement;
                Ingredients = ingredients;
                Product = product;
            }
        }

        [Header("Mixer Specific")]
        [SerializeField] private RectTransform OutputLocation;
        [SerializeField] private TriggerDetector Trigger;

        [Header("Read Only")]
        [SerializeField, InspectorReadOnly] private int StoredItemCount;

        /// <summary>
        /// Count per item type; a key exists only while its count is at least 1, which the
        /// ingredient check relies on.
        /// </summary>
        private readonly Dictionary<ItemType, int> StoredItems = new();

        /// <summary>
        /// Checked in this order each frame, so when two unlocked recipes share an ingredient, such
        /// as DurainPowder, the earlier recipe takes it first.
        /// </summary>
        private static Recipe[] Recipes = new Recipe[]
        {
            new Recipe(BasicUpgrade.DriedFruitSelection, new ItemType[] { ItemType.DriedAppleSlices, ItemType.Raisins, ItemType.DriedBananaSlices}, ItemType.DriedFruitSelection),
            new Recipe(BasicUpgrade.AppleMangoJuice, new ItemType[] { ItemType.AppleJuice, ItemType.MangoJuice}, ItemType.AppleAndMangoJuice),
            new Recipe(BasicUpgrade.SpicedBananaIceCream, new ItemType[] { ItemType.BananaIceCream, ItemType.DurainPowder}, ItemType.SpicedBananaIceCream),
            new Recipe(BasicUpgrade.ExoticFruitSelection, new ItemType[] { ItemType.SlicedKiwi, ItemType.MangoSlices, ItemType.DurianSlices, ItemType.BuddhasHandSlices}, ItemType.ExoticFruitSelection),
            new Recipe(BasicUpgrade.SpicedPitayaIceCream, new ItemType[] { ItemType.PitayaIceCream, ItemType.DurainPowder}, ItemType.SpicedPitayaIceCream)
        };

        private void Start()
        {
            Trigger.SetAction(other =>
            {
                if (!other.transform.parent.TryGetComponent<ItemBehaviour>(out var behaviour))
                {
                    return;
                }

                if (StoredItemCount < 50)
                {
                    ItemType type = behaviour.CurrentType;
                    int current = StoredItems.GetValueOrDefault(type);
                    if (current < 5)
                    {
                        behaviour.TriggerDestruction();
                        StoredItems[type] = current + 1;
                        StoredItemCount += 1;
                    }
                    else
                    {
                        behaviour.transform.position = OutputLocation.position;
                        behaviour.SendToTheGhostRealm();
                    }
                }
                else
                {
                    behaviour.transform.position = OutputLocation.position;
                    behaviour.SendToTheGhostRealm();
                }
            }, TriggerType.Enter);
        }

        private void Update()
        {
            if (!Global.GameStateController.Is(Global.GameState.Simulation))
            {
                StoredItems.Clear();
                StoredItemCount = 0;
                return;
            }

            // Each recipe yields at most one product per frame.
            foreach (Recipe recipe in Recipes)
            {
                if (UpgradeManager.Is(recipe.Requirement))
                {
                    // True only if every ingredient type has a key.
                    bool hasAllIngredients = recipe.Ingredients.Aggregate(true, (current, ingredient) => current && StoredItems.ContainsKey(ingredient));
                    if (hasAllIngredients)
                    {
                        // Example: with AppleJuice 2 and MangoJuice 1 stored, one
                        // AppleAndMangoJuice is spawned, the store becomes AppleJuice 1, and
                        // StoredItemCount falls by 2.
                        foreach (ItemType ingredient in recipe.Ingredients)
                        {
                            int remaining = StoredItems[ingredient] - 1;
                            StoredItemCount -= 1;
                            if (remaining <= 0)
                            {
                                StoredItems.Remove(ingredient);
                            }
                            else
                            {
                                StoredItems[ingredient] = remaining;
                            }
                        }

                        FruitSpawner.SpawnItem(recipe.Product, OutputLocation.position);
                    }
                }
            }
        }
    }
}
