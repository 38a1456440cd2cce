/*
 * A building that blows physics bodies sideways during play. While a collider stays in its
 * trigger, the fan casts a ray on the Buildings layer from FanOrigin to the body found on the
 * collider's parent, and pushes only if no building lies in between. Update runs the fan animation
 * only in the simulation state.
 */
using Fruitomation.Game.Items;
using UnityEngine;

namespace Fruitomation.Game
{
    public class FanBuilding : Building
    {
        [Header("Fan Specific Items")]
        [SerializeField] private TriggerDetector TriggerDetector;
        [SerializeField] private Animator FanAnimator;
        [SerializeField] private Transform FanOrigin;

        private void Start()
        {
            TriggerDetector.SetAction(other =>
            {
                if (other.transform.parent.TryGetComponent<Rigidbody2D>(out var body))
                {
                    Vector3 origin = FanOrigin.position;
                    Vector3 otherPosition = body.gameObject.transform.position;

                    Vector3 direction = otherPosition - origin;
                    Vector3 normalizedDirection = direction.normalized;
                    float distance = direction.magnitude;

                    LayerMask maskLayer = LayerMask.GetMask("Buildings");

                    Collider2D result = Physics2D.Raycast(origin, normalizedDirection, distance, maskLayer).collider;
                    if (result == null)
                    {
                        // The push opposes the x scale: an unflipped fan (scale 1) pushes toward
                        // -x and a flipped one toward +x; the impulse repeats on every stay
                        // callback while the body remains inside.
                        Vector3 forceVector = new Vector3(-transform.localScale.x, 0, 0);
                        body.AddForce(forceVector * 5, ForceMode2D.Impulse);
                    }
                }
            }, TriggerType.Stay);
        }

        private void Update()
        {
            if (Global.GameStateController.Is(Global.GameState.Simulation))
            {
                // Speed 0 marks a stopped animator, so the clip is restarted once on entering the
                // simulation and frozen at its start once on leaving it.
                if (FanAnimator.speed == 0)
                {
                    FanAnimator.Play(0, 0, 0);
                    FanAnimator.speed = 1;
                }
            }
            else
            {
                if (FanAnimator.speed != 0)
                {
                    FanAnimator.Play(0, 0, 0);
                    FanAnimator.speed = 0;
                }
            }
        }
    }
}
