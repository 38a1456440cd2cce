using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Scripting;

namespace Fruitomation.Game.Items
{
	/// <summary>
	/// Used for assigning custom behaviour to item pipeline
	/// </summary>
	[Serializable]
	public enum CustomBehaviourType
	{
		None,
		FruitBehaviour
	}
	
	/// <summary>
	/// Contains extra information about the items
	/// </summary>
	[Serializable]
	public class ItemInfo
	{
		/// <summary>
		/// Enum identifier for the item
		/// </summary>
		public ItemType Type;
		
		/// <summary>
		/// Chosen per item in the asset, and mapped to a class by GetCustomBehaviour.
		/// </summary>
		[SerializeField] private CustomBehaviourType CustomBehaviour;

		/// <summary>
		/// When false, the item's value is derived from its previous value by the power 1.1.
		/// </summary>
		public bool OverrideCost;
		public double Cost;
		
		public GameObject Prefab;

		public CustomItemBehaviour GetCustomBehaviour()
		{
			// Each call returns a new instance, so items never share behaviour state. Unknown
			// values throw.
			return CustomBehaviour switch
			{
				CustomBehaviourType.None => null,
				
				CustomBehaviourType.FruitBehaviour => new FruitBehaviour(),
				
				_ => throw new ArgumentOutOfRangeException()
			};

		}
	}
}
