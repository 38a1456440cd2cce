using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using PashaBibko.Pacore.Attributes;

namespace Fruitomation.Game.Items
{
	/// <summary>
	/// <para>
	/// Helps with extra data regarding each specific item.
	/// </para>
	///
	/// <para>
	/// <b>Cannot be edited at runtime as it is updated when loaded<br />
	/// Acts as a singleton to load data</b>
	/// </para>
	/// </summary>
	public class ItemInfoRegistry : MonoBehaviour
	{
		[Header("References")] [SerializeField] private SerializedItemInfoRegistry SerializedRegistry;

		private Dictionary<ItemType, ItemInfo> Dictionary;
		private static ItemInfoRegistry Instance;

		private void Awake()
		{
			// A second registry logs an error and keeps the first one's data. The duplicate never
			// loads.
			if (Instance != null)
			{
				Debug.LogError("Multiple instances of ItemInfoRegistry found");
				return;
			}

			// The dictionary is filled before Instance is published.
			LoadFromRegistry();
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				// Cleared so later Get calls fail rather than reading a destroyed registry.
				Instance = null;
			}
		}

		[InspectorCallable("Load Registry")]
		private void LoadFromRegistry()
		{
			Dictionary = new Dictionary<ItemType, ItemInfo>();

			foreach (ItemInfo info in SerializedRegistry.Registry)
			{
				// Add throws on a repeated Type, so each type may appear once in the asset.
				Dictionary.Add(info.Type, info);
			}
		}

		public static ItemInfo Get(ItemType type)
		{
			if (type == ItemType.None)
			{
				Debug.LogError($"{nameof(ItemType)}.{nameof(ItemType.None)} " +
				               $"is not a valid {nameof(ItemType)} value for {nameof(ItemInfoRegistry)}.{nameof(Get)}");

				return null;
			}
			
			// Throws for types missing from the registry or when no registry has woken.
			return Instance.Dictionary[type];
		}
	}
}
