/*
 * Swaps an intact pane for loose shard pieces when a tagged object enters its trigger fast enough.
 * Start hides and freezes every child renderer except the pane's own, and caches the parent's
 * audio source and the solid box collider. OnTriggerEnter then shows the shards, plays the sound,
 * raises the player's noise and sends the enemy to the noise point. A coroutine hides the shards
 * three seconds later.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class BrokenGlass : MonoBehaviour
{
    public Vector3 _noisePoint;
    public bool isBroken;

    MeshRenderer _parentMeshRenderer;
    MeshRenderer[] _childrenMeshRenderers;

    AudioSource _aSource;
    PlayerController _playerController;
    BoxCollider _parentBoxCollider;

    void Start()
    {
        _noisePoint = transform.Find("NoisePoint").position;
        _parentMeshRenderer = GetComponent<MeshRenderer>();
        _parentMeshRenderer.enabled = false;
        _aSource = transform.parent.GetComponent<AudioSource>();
        _playerController = FindObjectOfType<PlayerController>();
        _childrenMeshRenderers = GetComponentsInChildren<MeshRenderer>();
        // GetComponentsInChildren includes the pane's own renderer, so it is filtered out here,
        // leaving only the shards.
        _childrenMeshRenderers = System.Array.FindAll(_childrenMeshRenderers, IsNotParent);
        foreach (var mr in _childrenMeshRenderers)
        {
            mr.gameObject.SetActive(false);
            mr.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        }

        _parentMeshRenderer.enabled = true;
        // The first box collider that is not a trigger is the solid one; it is turned off on
        // shatter.
        _parentBoxCollider = GetComponents<BoxCollider>().ToList().Find(p => !p.isTrigger);
        isBroken = false;
    }

    private bool IsNotParent(MeshRenderer item)
    {
        return item != _parentMeshRenderer;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public float _brakeSpeed = 1;
    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Rigidbody>())
        {
            // An object whose Rigidbody moves slower than _brakeSpeed, which defaults to 1, is
            // ignored; an object with no Rigidbody skips this check entirely.
            if (_brakeSpeed > other.GetComponent<Rigidbody>().velocity.magnitude)
                return;
        }
        if (other.CompareTag("MapObj") ||
            other.CompareTag("InvObj") ||
            other.CompareTag("Apple") ||
            other.CompareTag("StickyBullet") ||
            other.CompareTag("Battery"))
        {
            _parentMeshRenderer.enabled = false;
            _parentBoxCollider.enabled = false;
            foreach (var mr in _childrenMeshRenderers)
            {
                mr.gameObject.SetActive(true);
                mr.gameObject.GetComponent<Rigidbody>().isKinematic = false;
            }

            // Plays the clip already assigned to the parent's AudioSource.
            _aSource.PlayOneShot(_aSource.clip);
            _playerController.NoiseLevel = 3;
            GetComponent<Collider>().enabled = false;
            EnemyController._enemyController.StartWalkToNoise(_noisePoint, _playerController.NoiseLevel);
            isBroken = true;
            StartCoroutine(BrokenGlassOff());

            // Only a pane whose name matches this string exactly reaches the hint call.
            if (gameObject.name == "BrokenGlass (4)")
            {
                AdHintsController.Instance.DisableGlass();
            }
        }


        
    }

    private IEnumerator BrokenGlassOff()
    {
        yield return new WaitForSeconds(3);
        foreach (var mr in _childrenMeshRenderers)
        {
            mr.gameObject.SetActive(false);
        }
    }
}
