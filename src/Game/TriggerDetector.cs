using System;
using UnityEngine;

namespace Fruitomation.Game
{
	/// <summary>
	/// Handles all trigger functionality
	/// </summary>
	public class TriggerDetector : MonoBehaviour
	{
		/// <summary>
		/// Sets the action for a given type of TriggerType
		/// </summary>
		/// <param name="action">Action to register</param>
		/// <param name="type">Type to register to</param>
		public void SetAction(Action<Collider2D> action, TriggerType type)
		{
			switch (type)
			{
				case TriggerType.Stay:
					RegisteredActionStay = action;
					break;
				
				case TriggerType.Enter:
					RegisteredActionEnter = action;
					break;
				
				case TriggerType.Exit:
					RegisteredActionExit = action;
					break;

				default:
					// Enum values outside Enter, Stay and Exit throw.
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
		
		private Action<Collider2D> RegisteredActionStay;
		private Action<Collider2D> RegisteredActionEnter;
		private Action<Collider2D> RegisteredActionExit;

		/// <summary>
		/// Events with no registered action are ignored.
		/// </summary>
		private void OnTriggerEnter2D(Collider2D other) => RegisteredActionEnter?.Invoke(other);
		private void OnTriggerStay2D(Collider2D other) => RegisteredActionStay?.Invoke(other);
		private void OnTriggerExit2D(Collider2D other) => RegisteredActionExit?.Invoke(other);
	}
}
