/*
 * Launches items upward when they enter the spring's trigger, then keeps their upward speed at 1
 * or more while they stay inside.
 */
using UnityEngine;

namespace Fruitomation.Game
{
	public class SpringBuilding : Building
	{
		[SerializeField] private TriggerDetector Trigger;

		private void Start()
		{
			Trigger.SetAction(other =>
			                  {
				                  if (other.transform.parent.TryGetComponent(out Rigidbody2D body))
				                  {
					                  Vector2 current = body.linearVelocity;
					                  // Speed is 80% of the incoming speed but never below 20: a
					                  // body at 10 leaves at 20, and one at 50 leaves at 40.
					                  float speed = System.Math.Max(current.magnitude * 0.8f, 20);

					                  // Abs makes the vertical part positive, and x is stretched
					                  // by 1.2 before normalising, so (5, -5) becomes (6, 5)
					                  // scaled to speed.
					                  Vector2 dir = new Vector2(current.x * 1.2f, System.Math.Abs(current.y)).normalized *
					                                speed;

					                  body.linearVelocity = dir;
				                  }
			                  }, TriggerType.Enter);

			Trigger.SetAction(other =>
			                  {
				                  if (other.transform.parent.TryGetComponent(out Rigidbody2D body))
				                  {
					                  Vector2 vel = body.linearVelocity;
					                  vel.y = System.Math.Max(1, vel.y);
					                  body.linearVelocity = vel;
				                  }
			                  }, TriggerType.Stay);
		}
	}
}
