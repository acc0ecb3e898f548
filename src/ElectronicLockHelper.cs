/*
 * Releases a door's bolt lock. OpenLock plays effects and lifts the door's navmesh obstacle, then
 * the lock drops under physics, frees the door and finally hides itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectronicLockHelper : MonoBehaviour
{
    public Doors doors;
    private Rigidbody rb;
    private ParticleSystem particle;
    private AudioSource source;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        doors = GetComponentInParent<Doors>();
        particle = GetComponentInChildren<ParticleSystem>();
        source = GetComponentInChildren<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OpenLock()
    {
        particle.Play();
        source.Play();
        StartCoroutine(Dissapear());
        // Needs the parent door's Obstacle to have been added already, as Doors.Start does for
        // bolt-locked doors.
        doors.Obstacle.enabled = false;
    }

    IEnumerator Dissapear()
    {
        yield return new WaitForSeconds(0.5f);
        // Once non-kinematic, the Rigidbody lets the lock fall. boltLocked is cleared at the same
        // moment, so the door stays shut for the first half second.
        rb.isKinematic = false;
        doors.boltLocked = false;
        yield return new WaitForSeconds(3f);
        gameObject.SetActive(false);
        
    }
}
