// Stand-in for UnityEngine.AI's NavMeshAgent (plain, for running the scripts outside Unity).
namespace UnityEngine.AI
{
    // Moves straight to its destination at speed each frame and turns to its heading. The plain
    // navmesh is flat at the agent's height: a destination is taken at the agent's own level.
    public class NavMeshAgent : Behaviour
    {
        Vector3 _destination;
        Vector3 _velocity;
        bool _hasPath;
        OffMeshLinkData _link;
        bool _onLink;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }

        public bool hasPath => _hasPath;
        public Vector3 velocity => enabled && !_onLink && !isStopped ? _velocity : Vector3.zero;
        public bool isOnOffMeshLink => _onLink;
        public OffMeshLinkData currentOffMeshLinkData => _onLink ? _link : new OffMeshLinkData();

        public Vector3 destination
        {
            get => _hasPath ? _destination : Ground(transform.position);
            set => SetDestination(value);
        }

        // The straight path from the agent to its destination.
        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (_hasPath)
                {
                    p.corners = new[] { Ground(transform.position), _destination };
                    p.status = NavMeshPathStatus.PathComplete;
                }
                return p;
            }
        }

        Vector3 Ground(Vector3 p) => new Vector3(p.x, transform.position.y - baseOffset, p.z);

        /// <summary>
        /// Always succeeds with a straight path, unlike Unity, where an unreachable target can give
        /// a partial or failed path.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            _destination = Ground(target);
            _hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new[] { Ground(transform.position), Ground(targetPosition) };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public void CompleteOffMeshLink()
        {
            if (!_onLink) return;
            transform.position = _link.endPos + Vector3.up * baseOffset;
            if (_link.offMeshLink != null) _link.offMeshLink.occupied = false;
            _onLink = false;
            _link = new OffMeshLinkData();
        }

        internal override void EngineUpdate()
        {
            _velocity = Vector3.zero;
            if (!_hasPath || _onLink || isStopped) return;
            Vector3 pos = transform.position;
            Vector3 target = _destination + Vector3.up * baseOffset;
            Vector3 to = target - pos;
            float dist = to.magnitude;
            float step = speed * Time.deltaTime;
            if (dist <= 1e-4f)
            {
                _hasPath = false;
                return;
            }
            Vector3 dir = to / dist;
            if (step <= 0f) return;
            if (dist <= step)
            {
                transform.position = target;
                _hasPath = false;
            }
            else
            {
                transform.position = pos + dir * step;
            }
            float dt = Time.deltaTime;
            _velocity = dt > 0f ? dir * Mathf.Min(step, dist) / dt : Vector3.zero;
            // Turning is instant here and autoBraking is never read, unlike Unity, which turns at
            // angularSpeed and slows near the destination.
            if (updateRotation && (dir.x * dir.x + dir.z * dir.z) > 1e-8f)
                transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
            // The agent stops on any free link within 0.5 units of its start until
            // CompleteOffMeshLink, as Unity does only when autoTraverseOffMeshLink is off.
            TryEnterLink();
        }

        void TryEnterLink()
        {
            Vector3 pos = transform.position;
            foreach (var link in Object.FindObjectsOfType<OffMeshLink>())
            {
                if (link == null || !link.enabled || !link.activated || link.occupied) continue;
                if (link.startTransform == null || link.endTransform == null) continue;
                Vector3 start = link.startTransform.position;
                float dx = start.x - pos.x, dz = start.z - pos.z;
                if (dx * dx + dz * dz > 0.25f) continue;
                _link = new OffMeshLinkData { startPos = start, endPos = link.endTransform.position, valid = true, offMeshLink = link };
                _onLink = true;
                link.occupied = true;
                return;
            }
        }
    }
}
