// Stand-in for Unity's physics: axis-aligned boxes in the x/y plane (a 2D game), raycasts and
// linecasts against the enabled colliders of active objects, trigger messages, and rigidbodies
// that fall and move by their velocity. No collision response: plain code, not Unity's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
    }

    public struct LayerMask
    {
        public int value;
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            // Layer names come from this fixed table. Unity reads them from the project's tag and
            // layer settings.
            string[] n = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
            Array.Copy(n, names, n.Length);
            names[8] = "Ground"; names[9] = "Death"; names[10] = "Player"; names[11] = "Checkpoint"; names[12] = "Backgrounds";
            names[13] = "Pixies"; names[14] = "AlwaysColor"; names[15] = "Events"; names[16] = "Monster"; names[17] = "OneWayPlatform";
            names[28] = "Parallax3"; names[30] = "Parallax1"; names[31] = "Parallax2";
        }
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
        }
        /// <summary>The world box (min, max) in x and y.</summary>
        internal virtual (Vector2 min, Vector2 max) Box()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            return (new Vector2(p.x - Math.Abs(s.x) / 2, p.y - Math.Abs(s.y) / 2), new Vector2(p.x + Math.Abs(s.x) / 2, p.y + Math.Abs(s.y) / 2));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override (Vector2 min, Vector2 max) Box()
        {
            Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(size, transform.lossyScale);
            return (new Vector2(c.x - Math.Abs(s.x) / 2, c.y - Math.Abs(s.y) / 2), new Vector2(c.x + Math.Abs(s.x) / 2, c.y + Math.Abs(s.y) / 2));
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        /// <summary>
        /// Step never applies drag or angularDrag. Unity damps velocity and angular velocity by
        /// them on each physics step.
        /// </summary>
        public float drag;
        public RigidbodyConstraints constraints;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = Time.fixedDeltaTime;
            // The change goes into velocity at once. Unity gathers forces and applies them in the
            // next physics step, so velocity read right after the call differs. For example, with
            // mass 2 and a fixed step of 0.02, Force mode with (10,0,0) adds (0.1,0,0) here
            // immediately.
            velocity += mode == ForceMode.Force ? force * dt / mass : mode == ForceMode.Acceleration ? force * dt : mode == ForceMode.Impulse ? force / mass : force;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public float angularDrag = 0.05f;
        /// <summary>
        /// Acceleration mode falls through to the last branch and adds the torque unscaled, like
        /// VelocityChange. In Unity, Acceleration is scaled by the time step.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) =>
            angularVelocity += mode == ForceMode.Force ? torque * Time.fixedDeltaTime / mass : mode == ForceMode.Impulse ? torque / mass : torque;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly bool[,] ignored = new bool[32, 32];
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { ignored[a, b] = ignore; ignored[b, a] = ignore; }
        internal static void Reset() { Array.Clear(ignored, 0, ignored.Length); touching.Clear(); }

        static IEnumerable<Collider> Live() =>
            World.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed);

        /// <summary>The first box along the ray in x/y, within the distance and the mask; a box that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                var (min, max) = c.Box();
                if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y) continue;
                float tmin = 0, tmax = best;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 2 && !miss; i++)
                {
                    float o = origin[i], dir = d[i], lo = i == 0 ? min.x : min.y, hi = i == 0 ? max.x : max.y;
                    if (Math.Abs(dir) < 1e-8f) { if (o < lo || o > hi) miss = true; continue; }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) miss = true;
                }
                if (miss || axis < 0 || tmin > best) continue;
                best = tmin; found = true;
                Vector3 n = Vector3.zero; n[axis] = -Math.Sign(d[axis]);
                hit = new RaycastHit { point = origin + d * tmin, normal = n, distance = tmin, collider = c };
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Linecast(Vector3 a, Vector3 b, int layerMask = DefaultRaycastLayers) => Raycast(a, b - a, out _, (b - a).magnitude, layerMask);
        public static bool Linecast(Vector3 a, Vector3 b, out RaycastHit hit, int layerMask = DefaultRaycastLayers) => Raycast(a, b - a, out hit, (b - a).magnitude, layerMask);

        static bool Overlap(Collider a, Collider b)
        {
            var (amin, amax) = a.Box(); var (bmin, bmax) = b.Box();
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y;
        }

        /// <summary>Moves the rigidbodies, then sends trigger messages for pairs with a trigger and a rigidbody that begin, go on or stop overlapping.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody r in World.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                if (r.isKinematic) continue;
                if (r.useGravity) r.velocity += gravity * dt;
                Vector3 v = r.velocity;
                if ((r.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((r.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((r.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                r.transform.position += v * dt;
                // Any one rotation-freeze flag stops all rotation here. Unity freezes only the
                // named axes.
                if ((r.constraints & RigidbodyConstraints.FreezeRotation) == 0 && r.angularVelocity.sqrMagnitude > 0)
                    r.transform.Rotate(r.angularVelocity * Mathf.Rad2Deg * dt, Space.World);
            }
            List<Collider> all = Live().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (Overlap(a, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var p in now) Send(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            // As in Unity, a pair whose collider was disabled, deactivated or destroyed gets no exit.
            foreach (var p in touching.Where(p => !now.Contains(p) && all.Contains(p.Item1) && all.Contains(p.Item2)).ToList()) Send(p, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send((Collider a, Collider b) p, string message)
        {
            if (!p.a || !p.b) return;
            Tell(p.a, p.b, message);
            if (p.a && p.b) Tell(p.b, p.a, message);
        }
        static void Tell(Collider to, Collider other, string message)
        {
            foreach (MonoBehaviour mb in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (mb && to.gameObject.activeInHierarchy) World.Call(mb, message, new object[] { other });
        }
    }

}
