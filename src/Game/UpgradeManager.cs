using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PashaBibko.Pacore.Attributes;
using UnityEngine;
using JetBrains.Annotations;
using Object = UnityEngine.Object;

namespace Fruitomation.Game
{
	/// <summary>
	/// Stores which upgrades have been unlocked
	/// </summary>
	public class UnlockedUpgrades
	{
		/// <summary>
		/// HashSets ignore duplicate unlocks and keep no unlock order.
		/// </summary>
		private readonly HashSet<BuildingUnlock> Buildings = new();
		private readonly HashSet<BasicUpgrade> Unlocks = new();

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Unlock(BuildingUnlock unlock)
		{
			Buildings.Add(unlock);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Unlock(BasicUpgrade upgrade)
		{
			Unlocks.Add(upgrade);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsUnlocked(BuildingUnlock unlock)
		{
			return Buildings.Contains(unlock);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsUnlocked(BasicUpgrade upgrade)
		{
			return Unlocks.Contains(upgrade);
		}
		
		/// <summary>
		/// Acts to the serialized version of the class. Handled by JSON parsers.
		/// </summary>
		[Serializable]
		public class Serialized
		{
			/// <summary>
			/// Arrays are used because JsonUtility cannot serialize HashSet. Enums are written as
			/// their integer values.
			/// </summary>
			[SerializeField] private BuildingUnlock[] BuildingUnlocks;
			[SerializeField] private BasicUpgrade[] BasicUpgrades;

			/// <summary>
			/// JsonUtility creates instances without a public constructor.
			/// </summary>
			private Serialized() { }

			/// <summary>
			/// Converts the serialized version to a working instance
			/// </summary>
			/// <returns>Unserialized version</returns>
			public UnlockedUpgrades Unserialize()
			{
				UnlockedUpgrades upgrades = new UnlockedUpgrades();

				// Fields absent from the save are skipped, leaving those sets empty.
				if (BuildingUnlocks != null)
				{
					foreach (BuildingUnlock unlock in BuildingUnlocks)
					{
						upgrades.Buildings.Add(unlock);
					}
				}

				if (BasicUpgrades != null)
				{
					foreach (BasicUpgrade unlock in BasicUpgrades)
					{
						upgrades.Unlocks.Add(unlock);
					}
				}
				
				return upgrades;
			}

			/// <summary>
			/// Serializes a given instance
			/// </summary>
			/// <param name="upgrades">Class to serialize</param>
			/// <returns>Serialized version</returns>
			public static Serialized Serialize(UnlockedUpgrades upgrades)
			{
				// Array order follows HashSet enumeration, not unlock order.
				return new Serialized
				{
					BuildingUnlocks = upgrades.Buildings.ToArray(),
					BasicUpgrades = upgrades.Unlocks.ToArray()
				};
			}
		}
	}
	
	/// <summary>
	/// Handles which upgrades are unlocked and how they interact with other systems
	/// </summary>
	public static class UpgradeManager
	{
		private static UnlockedUpgrades CurrentUpgrades;
		/// <summary>
		/// Per-user writable folder. The same path is used for load and save.
		/// </summary>
		private static string Filepath => Path.Combine(Application.persistentDataPath, "upgrades.json");

		/// <summary>
		/// Loads upgrades from save file
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void LoadSavedUpgrades()
		{
			if (File.Exists(Filepath))
			{
				string contents = File.ReadAllText(Filepath);
				
				if (JsonUtility.FromJson<UnlockedUpgrades.Serialized>(contents) != null)
				{
					CurrentUpgrades = JsonUtility.FromJson<UnlockedUpgrades.Serialized>(contents).Unserialize();
				}
			}

			// Fallback when there is no file or the JSON parsed to null.
			if (CurrentUpgrades == null)
			{
				CurrentUpgrades = new UnlockedUpgrades();
			}

			// Apple is unlocked on every start, with or without a save file.
			CurrentUpgrades.Unlock(BasicUpgrade.Apple);

			// Saving happens only on quit, so unlocks made since start are lost if the process
			// ends otherwise.
			Application.quitting += SaveUpgradesToDisk;
		}

		/// <summary>
		/// Saves current upgrades to disk
		/// </summary>
		private static void SaveUpgradesToDisk()
		{
			string serialized = JsonUtility.ToJson(UnlockedUpgrades.Serialized.Serialize(CurrentUpgrades), true);
			// Replaces the whole file each time.
			File.WriteAllText(Filepath, serialized);
		}

		/// <summary>
		/// Unlocks a unlocking
		/// </summary>
		/// <param name="unlock">Type of upgrade</param>
		/// <example>
		/// UpgradeManger.Unlock(BuildingUnlock.Floor);
		/// </example>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Unlock(BuildingUnlock unlock)
		{
			// None is rejected here, while Is(None) returns true, so None means no requirement.
			if (unlock == BuildingUnlock.None)
			{
				throw new ArgumentOutOfRangeException(nameof(unlock));
			}
			
			CurrentUpgrades.Unlock(unlock);
		}
		
		
		/// <summary>
		/// Unlocks a upgrading
		/// </summary>
		/// <param name="upgrade">Type of upgrade</param>
		/// <example>
		/// UpgradeManger.Unlock(BasicUpgrade.Apples);
		/// </example>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Unlock(BasicUpgrade upgrade)
		{
			CurrentUpgrades.Unlock(upgrade);
		}

		/// <summary>
		/// Checks if a feature is enabled
		/// </summary>
		/// <param name="unlock">Building type</param>
		/// <returns>If the building has been unlocked</returns>
		/// <example>
		/// if (UpgradeManager.Is(BuildingUnlock.Floor))<br/>
		/// {<br/>
		/// &nbsp; &nbsp; Console.WriteLine("FLOOR!);<br/>
		/// }
		/// </example>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool Is(BuildingUnlock unlock)
		{
			if (unlock == BuildingUnlock.None)
			{
				return true;
			}
			
			return CurrentUpgrades.IsUnlocked(unlock);
		}

		/// <summary>
		/// Checks if a upgrade has been unlocked
		/// </summary>
		/// <param name="upgrade">Upgrade type</param>
		/// <returns>If the upgrade can be seen</returns>
		/// <example>
		/// <code lang="cs">
		/// if (UpgradeManager.Is(BasicUpgrade.Grape))<br/>
		/// {<br/>
		/// &nbsp; &nbsp; Console.WriteLine("GRAPE!);<br/>
		/// }
		/// </code>
		/// </example>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool Is(BasicUpgrade upgrade)
		{
			// Throws only if CurrentUpgrades is null, which LoadSavedUpgrades prevents.
			return CurrentUpgrades.IsUnlocked(upgrade);
		}

		/// <summary>
		/// Resets the upgrades
		/// </summary>
		public static void ResetUpgrades()
		{
			// Apple stays unlocked after a reset. The reset reaches disk only at the next quit.
			CurrentUpgrades = new UnlockedUpgrades();
			CurrentUpgrades.Unlock(BasicUpgrade.Apple);
		}
	}
}
