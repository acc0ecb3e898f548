/*
 * Gates one OffMeshLink. Start disables it and hides renderers on its endpoints, and Update
 * enables it once the assigned BrokenGlass reports isBroken, or right away when none is assigned.
 * EnemyController's static pursuit events toggle its activated flag, so the link is usable only
 * while it is enabled and a chase is on.
 */
using UnityEngine;
using UnityEngine.AI;

public class OffMeshController : MonoBehaviour
{
    public OffMeshLink offMeshLink;
    public bool omlActivated;

    public BrokenGlass brokenGlass;

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled component stops receiving the static
        // events.
        EnemyController.OnStartPursuit += ActivateOffMeshLink;
        EnemyController.OnFinishPursuit += DeactivateOffMeshLink;
    }

    private void OnDisable()
    {
        EnemyController.OnStartPursuit -= ActivateOffMeshLink;
        EnemyController.OnFinishPursuit -= DeactivateOffMeshLink;
    }

    private void Start()
    {
        offMeshLink = GetComponent<OffMeshLink>();
        offMeshLink.enabled = false;
        offMeshLink.activated = false;

        if (offMeshLink.startTransform.GetComponent<Renderer>())
        {
            offMeshLink.startTransform.GetComponent<Renderer>().enabled = false;
        }
        if (offMeshLink.endTransform.GetComponent<Renderer>())
        {
            offMeshLink.endTransform.GetComponent<Renderer>().enabled = false;
        }
    }

    private void Update()
    {
        // Mirrors whether an agent is currently on the link.
        omlActivated = offMeshLink.occupied;

        if (brokenGlass)
        {
            if (!offMeshLink.enabled && brokenGlass.isBroken)
            {
                offMeshLink.enabled = true;
            }
        }
        else
        {
            if (!offMeshLink.enabled)
            {
                offMeshLink.enabled = true;
            }
        }
    }

    void ActivateOffMeshLink()
    {
        offMeshLink.activated = true;
    }

    void DeactivateOffMeshLink()
    {
        offMeshLink.activated = false;
    }

    private void OnTriggerEnter(Collider other)
    {
    }
}
