// Stand-in for UnityEngine.AI's NavMesh, NavMeshPath, NavMeshPathStatus, NavMeshHit, OffMeshLink, OffMeshLinkData and NavMeshObstacle (plain, for running the scripts outside Unity).
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    // The plain navmesh is everywhere: a sampled point is the point itself.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
            return true;
        }
    }

    public struct OffMeshLinkData
    {
        public Vector3 startPos { get; internal set; }
        public Vector3 endPos { get; internal set; }
        public bool valid { get; internal set; }
        public OffMeshLink offMeshLink { get; internal set; }
    }

    // An enabled, activated link whose start a moving agent reaches puts the agent on it until
    // the agent's CompleteOffMeshLink.
    public class OffMeshLink : Behaviour
    {
        public Transform startTransform;
        public Transform endTransform;
        public bool activated { get; set; } = true;
        public bool occupied { get; internal set; }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }
}
