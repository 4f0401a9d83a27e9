// Stand-in for the Unity engine's physics and navigation (UnityEngine, UnityEngine.AI): plain box
// colliders with trigger messages, a raycast, rigid bodies moved by their velocities, wheel colliders
// that hold what is set, and agents that walk straight to their destination. Not a physics engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, VelocityChange }

    /// <summary>A box of the given size around its transform's position, along the world axes.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = new Vector3(1, 1, 1);

        internal Vector3 Min => transform.position - size / 2;
        internal Vector3 Max => transform.position + size / 2;
        internal bool Holds(Vector3 p) => p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y && p.z >= Min.z && p.z <= Max.z;
        internal bool Overlaps(Collider o)
        {
            Vector3 a = Min, b = Max, c = o.Min, d = o.Max;
            return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
        }
    }

    public struct RaycastHit { }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Moves the bodies, then sends the trigger messages of boxes that start or stop overlapping.</summary>
        internal static void Step()
        {
            foreach (var body in Engine.Live<Rigidbody>()) body.Step();
            var all = Engine.Live<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in all.Where(c => c.isTrigger))
                foreach (var b in all)
                    if (a.gameObject != b.gameObject && (!b.isTrigger || a.id < b.id) && a.Overlaps(b)) now.Add((a, b));
            var entered = now.Where(p => !touching.Contains(p)).ToList();
            var left = touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy).ToList();
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in entered) { Tell(a, "OnTriggerEnter", b); Tell(b, "OnTriggerEnter", a); }
            foreach (var (a, b) in left) { Tell(a, "OnTriggerExit", b); Tell(b, "OnTriggerExit", a); }
        }

        static void Tell(Collider target, string message, Collider other)
        {
            foreach (var b in target.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, message, other);
        }

        /// <summary>The nearest box on the ray within maxDistance; a box that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            var d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Engine.Live<Collider>())
            {
                if (c.Holds(origin)) continue;
                float near = 0, far = best;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (System.MathF.Abs(d[i]) < 1e-8f)
                    {
                        if (origin[i] < c.Min[i] || origin[i] > c.Max[i]) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (c.Min[i] - origin[i]) / d[i], t2 = (c.Max[i] - origin[i]) / d[i];
                    near = System.MathF.Max(near, System.MathF.Min(t1, t2));
                    far = System.MathF.Min(far, System.MathF.Max(t1, t2));
                }
                if (near <= far && near <= best)
                {
                    best = near;
                    found = true;
                }
            }
            return found;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public Vector3 velocity, angularVelocity, centerOfMass;

        /// <summary>Force: divided by mass, times the step; VelocityChange: added as it is.</summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += Change(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += Change(torque, mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode) => AddTorque(transform.rotation * new Vector3(x, y, z), mode);
        Vector3 Change(Vector3 v, ForceMode mode) => mode == ForceMode.Force ? v / mass * Time.deltaTime : v;

        /// <summary>Drag slows both velocities; then the transform moves and turns by them.</summary>
        internal void Step()
        {
            float keep = Mathf.Clamp(1 - drag * Time.deltaTime, 0, 1);
            velocity *= keep;
            angularVelocity *= keep;
            transform.position += velocity * Time.deltaTime;
            float angle = angularVelocity.magnitude * Time.deltaTime * Mathf.Rad2Deg;
            if (angle > 0) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
        }
    }

    /// <summary>Holds what is set; no tyre model.</summary>
    public class WheelCollider : Component
    {
        public float steerAngle, motorTorque, brakeTorque;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation;
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Each frame it moves its transform straight toward destination at speed, facing its way (no navigation mesh).</summary>
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;
        public float speed = 3.5f;
        public Vector3 velocity;

        public void Warp(Vector3 newPosition) => transform.position = newPosition;

        internal void Step()
        {
            var from = transform.position;
            var flat = new Vector3(destination.x - from.x, 0, destination.z - from.z);
            if (flat.magnitude > 0.01f && speed > 0) transform.rotation = Quaternion.LookRotation(flat);
            transform.position = Vector3.MoveTowards(from, destination, speed * Time.deltaTime);
            velocity = (transform.position - from) / Time.deltaTime;
        }
    }
}
