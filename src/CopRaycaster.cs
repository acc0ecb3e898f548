/*
 * Tests line of sight from a point one unit above the start transform toward the target transform.
 * A hit counts only if the first collider within 50 units has the target tag and lies inside half
 * the field of view either side of forward. A hit updates the cached last sighting; in every other
 * case the cached value is returned unchanged.
 */
using UnityEngine;

public class CopRaycaster  {
    public float fieldOfView = 160f;
    public Vector3 lastSightPosition;
    Ray tRay = new Ray();
    RaycastHit rayHit = new RaycastHit();
    Transform rayStartTransform;
    Transform targetTransform;
    string targetTag;

    public CopRaycaster(Transform from, Transform to, float fov, string tagForCompare)
    {
        rayStartTransform = from;
        targetTransform = to;
        fieldOfView = fov;
        targetTag = tagForCompare;
    }


    public Vector3 LastSightPosition()
    {
        Vector3 offsetDir = targetTransform.position - (rayStartTransform.position + Vector3.up);
        if(Physics.Raycast(rayStartTransform.position + Vector3.up, offsetDir, out rayHit, 50f))
        {
            if (rayHit.collider.CompareTag(targetTag))
            {
                // With fieldOfView 160, the target must be less than 80° off forward. At 360,
                // every angle below 180° passes.
                if (Vector3.Angle(offsetDir, rayStartTransform.forward) < fieldOfView * 0.5f)
                {
                    Debug.DrawRay(rayStartTransform.position + Vector3.up, offsetDir.normalized * 50, Color.yellow);
                    // Stores the position of the hit object's transform, not the ray's hit point.
                    lastSightPosition = rayHit.transform.position;
                    return lastSightPosition;
                }
                else
                {
                    return lastSightPosition;
                }
            }
            else
            {
                return lastSightPosition;
            }
        }
        return lastSightPosition;
    }
}
