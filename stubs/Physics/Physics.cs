// Stand-in for UnityEngine's Physics, RaycastHit, Collision and QueryTriggerInteraction (plain, for running the scripts outside Unity).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Ignore = 1; here only UseGlobal and Collide exist, so a query can leave
    /// triggers out only through queriesHitTriggers being false.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    /// <summary>
    /// Unity's RaycastHit also gives the normal, the rigidbody and more; this stub fills only
    /// collider, point and distance.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // What OnCollisionEnter receives: the other side of the contact.
    public class Collision
    {
        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => collider.gameObject;

        public Collision(Collider other, Vector3 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        // ---- queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Cast(start, d, d.magnitude, layerMask, queryTriggerInteraction, out _);
        }

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.Live) list.Add(c);
            return list;
        }

        // Nearest collider bounds along the ray; a collider holding the ray's start is skipped.
        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float len = direction.magnitude;
            if (len < 1e-6f) return false;
            Vector3 d = direction / len;
            bool hitTriggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            float best = maxDistance;
            Collider found = null;
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                Bounds b = c.bounds;
                if (Contains(b, origin)) continue;
                if (Enter(b, origin, d, out float t) && t <= best)
                {
                    best = t;
                    found = c;
                }
            }
            if (found == null) return false;
            hit.collider = found;
            hit.distance = best;
            hit.point = origin + d * best;
            return true;
        }

        static bool Contains(Bounds b, Vector3 p)
        {
            Vector3 min = b.min, max = b.max;
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }

        // Slab test: the distance where the ray enters the box.
        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float t)
        {
            float tMin = 0f, tMax = float.MaxValue;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
                float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi) { t = 0f; return false; }
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) { t = 0f; return false; }
            }
            t = tMin;
            return true;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        // The floor under box b: y = 0, or the highest top of a non-trigger collider overlapping b in
        // x-z whose top is at or below maxTop. self and the colliders of body are left out.
        internal static float GroundUnder(Collider self, Rigidbody body, Bounds b, float maxTop)
        {
            float ground = 0f;
            Vector3 min = b.min, max = b.max;
            foreach (var c in LiveColliders())
            {
                if (ReferenceEquals(c, self) || c.isTrigger) continue;
                if (body != null && ReferenceEquals(c.attachedRigidbody, body)) continue;
                Bounds cb = c.bounds;
                Vector3 cmin = cb.min, cmax = cb.max;
                if (cmax.y > maxTop || cmax.y <= ground) continue;
                if (cmin.x <= max.x && cmax.x >= min.x && cmin.z <= max.z && cmax.z >= min.z) ground = cmax.y;
            }
            return ground;
        }

        // ---- the fixed step ----

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) x, (Collider, Collider) y) => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }

        // Pairs in contact after the last step; the value tells a trigger contact.
        static Dictionary<(Collider, Collider), bool> _contacts = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        static bool Moves(Collider c) => c is CharacterController || c.attachedRigidbody != null;

        // Called by the frame loop once per fixed step: moves the rigidbodies, then raises the
        // trigger and collision messages for overlapping bounds where one side moves.
        internal static void Simulate(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
                if (rb != null) rb.Step(dt);

            var cols = LiveColliders();
            var now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (!Moves(a) && !Moves(b)) continue;
                    Rigidbody ra = a.attachedRigidbody, rbB = b.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, rbB)) continue;
                    // Contact is tested on world-axis bounds, not on the colliders' shapes as in
                    // Unity, so spheres and rotated boxes count as touching as soon as their boxes
                    // overlap.
                    if (!Overlap(a.bounds, b.bounds)) continue;
                    var key = (a, b);
                    if (!_contacts.ContainsKey(key) && _contacts.ContainsKey((b, a))) key = (b, a);
                    now[key] = a.isTrigger || b.isTrigger;
                }
            }

            var previous = _contacts;
            _contacts = now;

            foreach (var pair in previous)
            {
                // A collider disabled, deactivated or destroyed inside the volume leaves it without a message.
                if (now.ContainsKey(pair.Key) || !pair.Value || !pair.Key.Item1.Live || !pair.Key.Item2.Live) continue;
                Send(pair.Key.Item1, "OnTriggerExit", pair.Key.Item2);
                Send(pair.Key.Item2, "OnTriggerExit", pair.Key.Item1);
            }

            foreach (var pair in now)
            {
                Collider a = pair.Key.Item1, b = pair.Key.Item2;
                bool wasThere = previous.ContainsKey(pair.Key);
                if (pair.Value)
                {
                    string method = wasThere ? "OnTriggerStay" : "OnTriggerEnter";
                    Send(a, method, b);
                    Send(b, method, a);
                }
                else if (!wasThere)
                {
                    // Only OnCollisionEnter is raised for a solid contact: unlike Unity, a contact
                    // that lasts or ends sends no OnCollisionStay or OnCollisionExit, and the
                    // bodies are not pushed apart.
                    Vector3 va = a.Velocity, vb = b.Velocity;
                    Send(a, "OnCollisionEnter", new Collision(b, vb - va));
                    Send(b, "OnCollisionEnter", new Collision(a, va - vb));
                }
            }
        }

        // To the collider's object and, when it differs, its rigidbody's object (active ones only).
        static void Send(Collider self, string method, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            if (go != null && go.activeInHierarchy) EngineHost.SendMessageToBehaviours(go, method, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject.activeInHierarchy)
                EngineHost.SendMessageToBehaviours(rb.gameObject, method, arg);
        }
    }
}
