// Stand-in for UnityEngine's Camera (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        // The first active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var cam in Object.FindObjectsOfType<Camera>())
                    if (cam != null && cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        // A screen point (pixels, z = distance) to the world point at that distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = Mathf.Max(1f, Screen.width), h = Mathf.Max(1f, Screen.height);
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            float x = (position.x / w * 2f - 1f) * halfHeight * (w / h);
            float y = (position.y / h * 2f - 1f) * halfHeight;
            return transform.position + transform.forward * position.z + transform.right * x + transform.up * y;
        }
    }
}
