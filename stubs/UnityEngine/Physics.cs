// Plain stand-in for the Unity engine: a plain physics step (gravity, forces, drag, springs), trigger
// and collision messages by bounds overlap with no collision response, and the queries the scripts
// make. The 3D part serves the menu ball.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only the no-constraint and all-frozen values exist, and Rigidbody2D.Step acts on FreezeAll
    /// alone, where Unity also has per-axis position and rotation freezes.
    /// </summary>
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeAll = 7
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float drag;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
        public PhysicsMaterial2D sharedMaterial;
        [NonSerialized] Vector2 force;
        [NonSerialized] Vector2? moveTarget;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 added)
        {
            force += added;
        }

        // Takes effect at the next physics step.
        public void MovePosition(Vector2 target)
        {
            moveTarget = target;
        }

        internal void Step(float dt)
        {
            if (constraints == RigidbodyConstraints2D.FreezeAll)
            {
                velocity = Vector2.zero;
            }
            else if (moveTarget.HasValue)
            {
                position = moveTarget.Value;
            }
            else
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                velocity *= 1 / (1 + dt * drag);
                position += velocity * dt;
            }
            force = Vector2.zero;
            moveTarget = null;
        }
    }

    public class SpringJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float distance = 1;

        // Pulls the connected body toward this body while they are farther apart than distance,
        // as a spring of 1 Hz.
        internal void Pull()
        {
            // Unlike Unity's spring, which acts on both bodies, pushes them apart when compressed
            // and ties to a fixed world point when connectedBody is null, this moves only the
            // connected body, only while stretched, and does nothing without a connected body.
            Rigidbody2D body = GetComponent<Rigidbody2D>();
            if (enabled && body != null && connectedBody != null)
            {
                Vector2 gap = body.position - connectedBody.position;
                float stretch = gap.magnitude - distance;
                if (stretch > 0)
                {
                    connectedBody.AddForce(gap.normalized * stretch * connectedBody.mass * 4 * Mathf.PI * Mathf.PI);
                }
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        protected virtual Vector2 Size
        {
            get { return Vector2.one; }
        }

        // The box on the transform, rotated and scaled, as an axis-aligned box.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 halfX = transform.rotation * new Vector3(Size.x * scale.x / 2, 0, 0);
                Vector3 halfY = transform.rotation * new Vector3(0, Size.y * scale.y / 2, 0);
                Vector3 extents = new Vector3(Math.Abs(halfX.x) + Math.Abs(halfY.x), Math.Abs(halfX.y) + Math.Abs(halfY.y), 0);
                return new Bounds(transform.position, extents * 2);
            }
        }

        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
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
        public Vector2 size = Vector2.one;

        protected override Vector2 Size
        {
            get { return size; }
        }
    }

    /// <summary>
    /// Carries only the other object, where Unity's Collision2D also gives the colliders, bodies
    /// and contact points.
    /// </summary>
    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

        static List<Collider2D> Colliders()
        {
            return Host.ActiveComponents<Collider2D>().Where(c => c.enabled).ToList();
        }

        /// <summary>
        /// Returns the first enabled collider in list order whose axis-aligned box holds the point
        /// where the ray meets z = 0, where Unity tests the collider's actual shape and orders hits
        /// along the ray.
        /// </summary>
        public static RaycastHit2D GetRayIntersection(Ray ray)
        {
            RaycastHit2D hit = new RaycastHit2D();
            if (ray.direction.z != 0)
            {
                Vector3 point = ray.origin - ray.direction * (ray.origin.z / ray.direction.z);
                foreach (Collider2D collider in Colliders())
                {
                    Bounds b = collider.bounds;
                    if (point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y)
                    {
                        hit.collider = collider;
                        hit.point = point;
                        return hit;
                    }
                }
            }
            return hit;
        }

        /// <summary>
        /// Tests each collider's axis-aligned bounds rather than its shape, as Unity does.
        /// </summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D collider in Colliders())
            {
                Vector2 closest = collider.bounds.ClosestPoint(point);
                if (count < results.Length && (closest - point).sqrMagnitude <= radius * radius)
                {
                    results[count++] = collider;
                }
            }
            return count;
        }

        internal static void Step(float dt)
        {
            foreach (SpringJoint2D spring in Host.ActiveComponents<SpringJoint2D>())
            {
                spring.Pull();
            }
            foreach (Rigidbody2D body in Host.ActiveComponents<Rigidbody2D>())
            {
                body.Step(dt);
            }
            foreach (Rigidbody body in Host.ActiveComponents<Rigidbody>())
            {
                body.Step(dt);
            }
            SendContacts();
        }

        // Enter for a pair that starts to overlap, Stay and Exit for triggers.
        static void SendContacts()
        {
            List<Collider2D> colliders = Colliders();
            HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    Rigidbody2D bodyA = a.Body;
                    Rigidbody2D bodyB = b.Body;
                    if ((bodyA != null || bodyB != null) && bodyA != bodyB && Overlap(a.bounds, b.bounds))
                    {
                        now.Add(a.id < b.id ? Tuple.Create(a, b) : Tuple.Create(b, a));
                    }
                }
            }
            HashSet<Tuple<Collider2D, Collider2D>> before = touching;
            touching = now;
            foreach (Tuple<Collider2D, Collider2D> pair in now)
            {
                bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
                if (!before.Contains(pair))
                {
                    if (trigger)
                    {
                        SendPair(pair, "OnTriggerEnter2D");
                    }
                    else
                    {
                        Host.SendToObject(pair.Item1.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = pair.Item2.gameObject });
                        Host.SendToObject(pair.Item2.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = pair.Item1.gameObject });
                    }
                }
                else if (trigger)
                {
                    SendPair(pair, "OnTriggerStay2D");
                }
            }
            foreach (Tuple<Collider2D, Collider2D> pair in before)
            {
                if (!now.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger) && !pair.Item1.destroyed && !pair.Item2.destroyed)
                {
                    SendPair(pair, "OnTriggerExit2D");
                }
            }
        }

        static void SendPair(Tuple<Collider2D, Collider2D> pair, string message)
        {
            Host.SendToObject(pair.Item1.gameObject, message, pair.Item2);
            Host.SendToObject(pair.Item2.gameObject, message, pair.Item1);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }

    /// <summary>
    /// Step applies no gravity or drag here, where Unity's Rigidbody falls under gravity by
    /// default.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        [NonSerialized] Vector3 force;

        public Vector3 position
        {
            get { return transform.position; }
        }

        public void AddForce(Vector3 added)
        {
            force += added;
        }

        internal void Step(float dt)
        {
            velocity += force / mass * dt;
            transform.position += velocity * dt;
            force = Vector3.zero;
        }
    }

    public class Collider : Behaviour
    {
        /// <summary>
        /// A box the size of the lossy scale centred on the position, ignoring rotation and the
        /// collider's shape, where Unity reports the world bounds of the actual shape.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    /// <summary>
    /// Empty, so it constrains nothing, unlike Unity's joint.
    /// </summary>
    public class ConfigurableJoint : Component
    {
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 normal;
    }

    public static class Physics
    {
        // The nearest collider whose bounds the ray enters, with the entered face's normal.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider collider in Host.ActiveComponents<Collider>().Where(c => c.enabled))
            {
                Bounds b = collider.bounds;
                float enter = float.MinValue;
                float exit = float.MaxValue;
                Vector3 normal = Vector3.zero;
                bool missed = false;
                for (int axis = 0; axis < 3; axis++)
                {
                    float origin = Get(ray.origin, axis);
                    float direction = Get(ray.direction, axis);
                    float min = Get(b.min, axis);
                    float max = Get(b.max, axis);
                    if (Math.Abs(direction) < 1e-8f)
                    {
                        missed |= origin < min || origin > max;
                        continue;
                    }
                    float t1 = (min - origin) / direction;
                    float t2 = (max - origin) / direction;
                    float near = Math.Min(t1, t2);
                    if (near > enter)
                    {
                        enter = near;
                        float facing = direction > 0 ? -1 : 1;
                        normal = new Vector3(axis == 0 ? facing : 0, axis == 1 ? facing : 0, axis == 2 ? facing : 0);
                    }
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (!missed && enter <= exit && enter >= 0 && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.collider = collider;
                    hitInfo.normal = normal;
                }
            }
            return hitInfo.collider != null;
        }

        static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }
    }
}
