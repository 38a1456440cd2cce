/*
 * Gives a new fruit a random starting velocity in any direction, at most 2.5 units per second.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Scripting;

namespace Fruitomation.Game.Items
{
	[UsedImplicitly, Preserve]
	public class FruitBehaviour : CustomItemBehaviour
	{
		public override void OnCreation()
		{
			AttachedItemBehaviour.Body2D.linearVelocity = Random.insideUnitCircle * 2.5f;
		}
	}
}
