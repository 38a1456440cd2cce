// Stand-in for the engine's 2D physics: plain bodies, box and circle colliders, triggers, raycasts and overlaps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>
    /// A body of mass 1 that falls under gravity and moves by its velocity while awake.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }

        public float gravityScale { get; set; } = 1;

        internal bool Sleeping { get; private set; }

        public void Sleep() => Sleeping = true;

        public void WakeUp() => Sleeping = false;

        /// <summary>
        /// Unlike Unity's Rigidbody2D.AddForce, which wakes a sleeping body, this leaves Sleeping
        /// as it is, so Step keeps skipping the body until WakeUp is called.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            linearVelocity += mode == ForceMode2D.Impulse ? force : force * Engine.FrameTime;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        private static int NextId;

        [NonSerialized] internal readonly int Id = NextId++;

        public bool isTrigger { get; set; }

        internal Vector2 Centre => transform.position;

        /// <summary>
        /// Half the width and height of the shape's box, scaled by the transform.
        /// </summary>
        internal abstract Vector2 HalfSize { get; }

        /// <summary>
        /// The body on this object or the nearest parent.
        /// </summary>
        internal Rigidbody2D Body
        {
            get
            {
                for (var current = transform; current != null; current = current.parent)
                {
                    var body = current.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 HalfSize
        {
            get
            {
                var scale = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * scale.x) / 2, Math.Abs(size.y * scale.y) / 2);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            }
        }

        internal override Vector2 HalfSize => new(WorldRadius, WorldRadius);
    }

    public struct ContactFilter2D
    {
    }

    /// <summary>
    /// Carries only the collider, unlike Unity's RaycastHit2D, which also gives point, normal,
    /// distance and fraction and converts to bool; a miss here is a null collider.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct LayerMask
    {
        /// <summary>
        /// The project's layers: the engine's own first, then each new name takes the next free index from 8.
        /// </summary>
        private static readonly List<string> Names = new() { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new() { value = value };

        /// <summary>
        /// A name not yet known is appended and given the next index, so this never returns -1 as
        /// Unity does for an undefined layer, and GetMask sets a bit for every name where Unity
        /// skips unknown ones.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!Names.Contains(layerName))
            {
                Names.Add(layerName);
            }
            return Names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public static class Physics2D
    {
        private const float Gravity = -9.81f;
        private const float Touch = 0.001f;

        /// <summary>
        /// Pairs of colliders that overlapped at the last step, at least one a trigger.
        /// </summary>
        internal static readonly Dictionary<(int, int), (Collider2D, Collider2D)> Contacts = new();

        private static List<Collider2D> LiveColliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        /// <summary>
        /// Moves every awake body axis by axis, stopping short of solid colliders that have no body, then sends
        /// the trigger messages.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            var colliders = LiveColliders();
            // Only colliders without a body are solid, so bodies pass through each other here,
            // whereas Unity collides two dynamic bodies, and no collision messages such as
            // OnCollisionEnter2D are ever sent.
            var solids = colliders.Where(c => !c.isTrigger && c.Body == null).ToList();

            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => !b.Sleeping))
            {
                var own = colliders.Where(c => !c.isTrigger && c.Body == body).ToList();
                body.linearVelocity += new Vector2(0, Gravity * body.gravityScale * deltaTime);
                var velocity = body.linearVelocity;
                if (!Move(body, own, solids, new Vector2(velocity.x * deltaTime, 0)))
                {
                    velocity.x = 0;
                }
                if (!Move(body, own, solids, new Vector2(0, velocity.y * deltaTime)))
                {
                    velocity.y = 0;
                }
                body.linearVelocity = velocity;
            }

            SendTriggerMessages(colliders);
        }

        /// <summary>
        /// Moves the body as far along delta as it can go without entering a solid it was not already in.
        /// </summary>
        private static bool Move(Rigidbody2D body, List<Collider2D> own, List<Collider2D> solids, Vector2 delta)
        {
            var start = body.transform.position;
            var inside = own.SelectMany(o => solids.Where(s => Overlap(o, s)).Select(s => (o, s))).ToHashSet();

            bool Blocked(float fraction)
            {
                body.transform.position = start + (Vector3)(delta * fraction);
                return own.Any(o => solids.Any(s => !inside.Contains((o, s)) && Overlap(o, s)));
            }

            if (!Blocked(1))
            {
                return true;
            }

            float low = 0, high = 1;
            for (var i = 0; i < 12; i++)
            {
                var middle = (low + high) / 2;
                if (Blocked(middle))
                {
                    high = middle;
                }
                else
                {
                    low = middle;
                }
            }
            Blocked(low);
            return false;
        }

        private static void SendTriggerMessages(List<Collider2D> colliders)
        {
            var current = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
            {
                var triggerBody = trigger.Body;
                foreach (var other in colliders)
                {
                    var otherBody = other.Body;
                    if (other != trigger && (triggerBody != null || otherBody != null) && triggerBody != otherBody && Overlap(trigger, other))
                    {
                        current[(Math.Min(trigger.Id, other.Id), Math.Max(trigger.Id, other.Id))] = (trigger, other);
                    }
                }
            }

            foreach (var (key, (a, b)) in Contacts.ToArray())
            {
                if (!current.ContainsKey(key))
                {
                    Contacts.Remove(key);
                    Notify("OnTriggerExit2D", a, b);
                }
            }
            foreach (var (key, (a, b)) in current)
            {
                Notify(Contacts.TryAdd(key, (a, b)) ? "OnTriggerEnter2D" : "OnTriggerStay2D", a, b);
            }
        }

        private static void Notify(string message, Collider2D a, Collider2D b)
        {
            if (!a.IsDestroyed)
            {
                Engine.SendMessage(a.gameObject, message, b);
            }
            if (!b.IsDestroyed)
            {
                Engine.SendMessage(b.gameObject, message, a);
            }
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D first && b is CircleCollider2D second)
            {
                return (first.Centre - second.Centre).magnitude < first.WorldRadius + second.WorldRadius - Touch;
            }
            if (a is CircleCollider2D circle)
            {
                return CircleMeetsBox(circle, b);
            }
            if (b is CircleCollider2D other)
            {
                return CircleMeetsBox(other, a);
            }
            var distance = a.Centre - b.Centre;
            return Math.Abs(distance.x) < a.HalfSize.x + b.HalfSize.x - Touch && Math.Abs(distance.y) < a.HalfSize.y + b.HalfSize.y - Touch;
        }

        private static bool CircleMeetsBox(CircleCollider2D circle, Collider2D box)
        {
            var centre = circle.Centre;
            var boxCentre = box.Centre;
            var half = box.HalfSize;
            var nearest = new Vector2(Math.Clamp(centre.x, boxCentre.x - half.x, boxCentre.x + half.x), Math.Clamp(centre.y, boxCentre.y - half.y, boxCentre.y + half.y));
            return (centre - nearest).magnitude < circle.WorldRadius - Touch;
        }

        /// <summary>
        /// The nearest collider on a layer in the mask that the segment meets; one holding the origin is met at 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Collider2D nearest = null;
            var nearestDistance = float.MaxValue;
            foreach (var collider in LiveColliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                var hit = collider is CircleCollider2D circle ? RayMeetsCircle(origin, direction, circle) : RayMeetsBox(origin, direction, collider);
                if (hit <= distance && hit < nearestDistance)
                {
                    nearest = collider;
                    nearestDistance = hit;
                }
            }
            return new RaycastHit2D { collider = nearest };
        }

        private static float RayMeetsBox(Vector2 origin, Vector2 direction, Collider2D box)
        {
            var centre = box.Centre;
            var half = box.HalfSize;
            float enter = 0, exit = float.MaxValue;
            foreach (var (o, d, min, max) in new[] { (origin.x, direction.x, centre.x - half.x, centre.x + half.x), (origin.y, direction.y, centre.y - half.y, centre.y + half.y) })
            {
                if (Math.Abs(d) < 1e-6f)
                {
                    if (o <= min || o >= max)
                    {
                        return float.MaxValue;
                    }
                    continue;
                }
                var t1 = (min - o) / d;
                var t2 = (max - o) / d;
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter < exit ? enter : float.MaxValue;
        }

        private static float RayMeetsCircle(Vector2 origin, Vector2 direction, CircleCollider2D circle)
        {
            var toOrigin = origin - circle.Centre;
            var radius = circle.WorldRadius;
            var b = toOrigin.x * direction.x + toOrigin.y * direction.y;
            var c = toOrigin.x * toOrigin.x + toOrigin.y * toOrigin.y - radius * radius;
            if (c <= 0)
            {
                return 0;
            }
            var discriminant = b * b - c;
            var hit = -b - MathF.Sqrt(Math.Max(discriminant, 0));
            return discriminant < 0 || hit < 0 ? float.MaxValue : hit;
        }

        /// <summary>
        /// Fills results with every other live collider overlapping the given one.
        /// </summary>
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            // The contact filter is ignored, so every live collider on any layer counts, triggers
            // included, while Unity's OverlapCollider applies the filter's settings.
            results.AddRange(LiveColliders().Where(c => c != collider && Overlap(collider, c)));
            return results.Count;
        }
    }
}
