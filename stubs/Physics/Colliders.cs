// Stand-in for UnityEngine's Collider, BoxCollider, SphereCollider, CharacterController and BoxCollider2D (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World-axis box of this collider; a collider without a shape is a point at its position.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Enabled, alive and in an active object: takes part in queries and contacts.
        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        internal Vector3 Velocity
        {
            get
            {
                var cc = this as CharacterController;
                if (cc != null) return cc.velocity;
                var rb = attachedRigidbody;
                return rb != null ? rb.velocity : Vector3.zero;
            }
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        // The axis-aligned box around a box of the given local centre and size under transform t.
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 scale = t.lossyScale;
            Vector3 s = Mul(size, scale);
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(s.x, 0f, 0f), ay = r * new Vector3(0f, s.y, 0f), az = r * new Vector3(0f, 0f, s.z);
            Vector3 worldSize = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(t.position + r * Mul(center, scale), worldSize);
        }

        internal static float MaxAbs(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => WorldBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                float d = 2f * radius * MaxAbs(transform.lossyScale);
                return new Bounds(transform.position + transform.rotation * Mul(center, transform.lossyScale), new Vector3(d, d, d));
            }
        }
    }

    /// <summary>
    /// Unity's CollisionFlags also has Sides = 1 and Above = 2; this stub has only None and Below,
    /// the two values its Move can return.
    /// </summary>
    public enum CollisionFlags { None = 0, Below = 4 }

    // Moves by Move(motion) with no collision response except the floor: y = 0 or the top of a
    // non-trigger collider under it.
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 velocity { get; private set; }

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float horizontal = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
                float w = 2f * radius * horizontal;
                float h = Mathf.Max(height, 2f * radius) * Mathf.Abs(scale.y);
                return new Bounds(transform.position + transform.rotation * Mul(center, scale), new Vector3(w, h, w));
            }
        }

        /// <summary>
        /// Unlike Unity, where isGrounded tells whether the last Move touched the ground, this stub
        /// checks the floor under the current bounds each time it is read, so setting the transform
        /// directly also changes the result.
        /// </summary>
        public bool isGrounded
        {
            get
            {
                Bounds b = bounds;
                return b.min.y <= Physics.GroundUnder(this, null, b, b.min.y + 0.05f) + 0.01f;
            }
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Vector3 start = transform.position;
            float prevBottom = bounds.min.y;
            transform.position = start + motion;
            Bounds b = bounds;
            float ground = Physics.GroundUnder(this, null, b, Mathf.Max(prevBottom, b.min.y) + 0.05f);
            CollisionFlags flags = CollisionFlags.None;
            if (b.min.y <= ground + 0.001f)
            {
                if (b.min.y < ground) transform.position += new Vector3(0f, ground - b.min.y, 0f);
                flags = CollisionFlags.Below;
            }
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (transform.position - start) / dt : Vector3.zero;
            return flags;
        }
    }

    // 2D collider: kept plain (its size), no 2D physics.
    public class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = Vector2.one;
    }
}
