/*
 * Spawns items into a parent transform during the Simulation state. Update counts down a random
 * timer, and SpawnFruit then picks evenly from Apple plus each fruit whose upgrade is unlocked.
 * SpawnItem instantiates the shared base prefab and initialises its ItemBehaviour. The static
 * Instance, set in Awake, backs both SpawnItem and Bounds, so a spawner must exist in the scene
 * before either is used. The live item count is the parent's child count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PashaBibko.Pacore.Attributes;
using UnityEngine;
using Fruitomation.Global;
using Fruitomation.Game.Items;

namespace Fruitomation.Game
{
	public class FruitSpawner : MonoBehaviour
	{
		[Header("Settings")]
		[SerializeField] private int MaxSpawned;
		[SerializeField] private float MinSpawnTime;
		[SerializeField] private float MaxSpawnTime;
		
		[Header("References")]
		[SerializeField] private Transform FruitSpawnParent;
		[SerializeField] private Canvas GameCanvas;
		[SerializeField] private RectTransform GameBounds;

		[Header("Prefabs")]
		[SerializeField] private GameObject BaseItemPrefab;
		
		[SerializeField] private GameObject ApplePrefab;
		[SerializeField] private GameObject GrapePrefab;
		[SerializeField] private GameObject BananaPrefab;
		[SerializeField] private GameObject MangoPrefab;
		[SerializeField] private GameObject DurianPrefab;
		[SerializeField] private GameObject PitayaPrefab;
		[SerializeField] private GameObject KiwiPrefab;
		[SerializeField] private GameObject BuddhasHandPrefab;
		
		/// <summary>
		/// Holds the spawner that ran Awake last; there is no duplicate check, so a second spawner
		/// replaces the first.
		/// </summary>
		private static FruitSpawner Instance;
		private float TimeUntilNextSpawn;
		
		public static RectTransform Bounds => Instance.GameBounds;
		/// <summary>
		/// Counts every child of the parent, including items other code spawns through SpawnItem,
		/// so those count toward MaxSpawned.
		/// </summary>
		private int CurrentItemCount => FruitSpawnParent.childCount;

		private void Awake()
		{
			Instance = this;
		}

		private void Update()
		{
			// Spawns only below MaxSpawned, so at most MaxSpawned items exist. The timer pauses
			// outside Simulation or when full.
			if (CurrentItemCount < MaxSpawned && GameStateController.Is(GameState.Simulation))
			{
				// Starts at zero, so the first fruit spawns on the first frame that is in
				// Simulation and has room.
				TimeUntilNextSpawn -= Time.deltaTime;
				
				if (TimeUntilNextSpawn <= 0)
				{
					TimeUntilNextSpawn = UnityEngine.Random.Range(MinSpawnTime, MaxSpawnTime);
					SpawnFruit();
				}
			}
		}
		
		private void SpawnFruit()
		{
			List<ItemType> possibleTypes = new List<ItemType> { ItemType.Apple };

			if (UpgradeManager.Is(BasicUpgrade.Grapes))
			{
				possibleTypes.Add(ItemType.Grape);
			}

			if (UpgradeManager.Is(BasicUpgrade.Bananas))
			{
				possibleTypes.Add(ItemType.Banana);
			}

			if (UpgradeManager.Is(BasicUpgrade.Kiwi))
			{
				possibleTypes.Add(ItemType.Kiwi);
			}

			if (UpgradeManager.Is(BasicUpgrade.Mangoes))
			{
				possibleTypes.Add(ItemType.Mango);
			}

			if (UpgradeManager.Is(BasicUpgrade.Durian))
			{
				possibleTypes.Add(ItemType.Durian);
			}

			if (UpgradeManager.Is(BasicUpgrade.BuddhasHand))
			{
				possibleTypes.Add(ItemType.BuddhasHand);
			}

			if (UpgradeManager.Is(BasicUpgrade.Pitayas))
			{
				possibleTypes.Add(ItemType.Pitaya);
			}

			// Integer Range excludes its max, so each index is equally likely; with Grapes and
			// Kiwi unlocked, Apple, Grape and Kiwi each have a 1 in 3 chance.
			SpawnItem(possibleTypes[UnityEngine.Random.Range(0, possibleTypes.Count)]);
		}

		/// <summary>
		/// Spawns an item of the given type
		/// </summary>
		/// <param name="item">Type of item to spawn</param>
		/// <param name="pos">Position if provided by the user</param>
		public static ItemBehaviour SpawnItem(ItemType item, Vector3? pos = null)
		{
			return Instance.SpawnItemInternal(item, pos);
		}

		/// <summary>
		/// Internal function to handle the instantiation logic
		/// </summary>
		/// <param name="item">Item type to spawn</param>
		/// <param name="pos">Position to spawn in</param>
		private ItemBehaviour SpawnItemInternal(ItemType item, Vector3? pos = null)
		{
			// Every item starts from the same base prefab; the type-specific child comes from
			// setting the type in InitBehaviour.
			GameObject obj = Instantiate(BaseItemPrefab, FruitSpawnParent);
			ItemBehaviour behaviour = obj.GetComponent<ItemBehaviour>();

			// Without a position, the item keeps the position the base prefab gives it under the
			// parent.
			if (pos != null)
			{
				obj.transform.position = pos.Value;
			}

			behaviour.InitBehaviour(GameCanvas, item);

			return behaviour;
		}
	}
}
