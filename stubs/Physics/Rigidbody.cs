// Stand-in for UnityEngine's Rigidbody and ForceMode (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    // Integrated by Physics.Simulate each fixed step: gravity, position += velocity * dt, and it
    // stops on the floor (y = 0 or the top of a non-trigger collider under it). No other response.
    public class Rigidbody : Component
    {
        bool _isKinematic;

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;

        // A kinematic body is not moved by the simulation; making it kinematic drops its velocity.
        public bool isKinematic
        {
            get => _isKinematic;
            set { _isKinematic = value; if (value) velocity = Vector3.zero; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m * dt; break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        // The lowest point of the body: its first non-trigger collider's bounds, else its position.
        Collider Shape()
        {
            foreach (var c in GetComponents<Collider>())
                if (c.enabled && !c.isTrigger) return c;
            return null;
        }

        float Bottom(Collider shape) => shape != null ? shape.bounds.min.y : transform.position.y;

        internal void Step(float dt)
        {
            if (_isKinematic || !gameObject.activeInHierarchy) return;
            if (useGravity) velocity += Physics.gravity * dt;
            Collider shape = Shape();
            float prevBottom = Bottom(shape);
            transform.position += velocity * dt;
            Bounds b = shape != null ? shape.bounds : new Bounds(transform.position, Vector3.zero);
            float bottom = b.min.y;
            float ground = Physics.GroundUnder(shape, this, b, Mathf.Max(prevBottom, bottom) + 0.05f);
            if (bottom < ground)
            {
                transform.position += new Vector3(0f, ground - bottom, 0f);
                if (velocity.y <= 0f) velocity = Vector3.zero;
            }
        }
    }
}
