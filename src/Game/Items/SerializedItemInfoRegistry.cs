using UnityEngine;

namespace Fruitomation.Game.Items
{
	/// <summary>
	/// <para>
	/// Script containing the serialized version of a registry to be loaded into an <see cref="ItemInfoRegistry"/> object.
	/// </para>
	///
	/// <para>
	/// <b>Load the detail into a registry!</b>
	/// </para>
	/// </summary>
	[CreateAssetMenu]
	public class SerializedItemInfoRegistry : ScriptableObject
	{
		/// <summary>
		/// Raw array of the data. Turned into a dictionary on load.
		/// </summary>
		[SerializeField] public ItemInfo[] Registry;
	}
}
