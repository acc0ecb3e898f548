/*
 * Fires cryo shots at the player: while a Player-tagged collider stays inside the trigger and is
 * not frozen, the turret turns toward it and fires at most once per fireRate seconds along a
 * raycast.
 */
using UnityEngine;

public class Turrel : MonoBehaviour
{
    public GameObject CryoBulletPrefab;
    public Transform firePoint;
    public float fireRate = 2f; // Shots interval in seconds

    private float lastFireTime = 0f;

    void Start()
    {
        lastFireTime = 0f;
    }

    void Update()
    {
    }

    void OnTriggerEnter(Collider other)
    {
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (PlayerController._playerController.frozen) return;

            RotateToTarget(other.transform);
            Shoot();
        }
    }

    private void RotateToTarget(Transform target)
    {
        Vector3 targetPos = (target.position - transform.position);
        // Zeroing y keeps the turret turning only about the vertical axis.
        Quaternion rotation = Quaternion.LookRotation(new Vector3(targetPos.x, 0, targetPos.z));
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 5 * Time.deltaTime);
    }

    void Shoot()
    {
        Vector3 hit = Vector3.forward;
        
        Debug.DrawRay(firePoint.position, firePoint.forward, Color.green);

        // Because lastFireTime starts at 0, the first shot becomes possible once game time passes
        // fireRate.
        if (Time.time - lastFireTime > fireRate)
        {
            int layerMask = LayerMask.GetMask("PlayerLayer");
            RaycastHit hitInfo;
            
            // A bullet is spawned only if a 30-unit ray on PlayerLayer from the fire point hits
            // something. It gets an impulse of 1000 toward the hit point.
            if (Physics.Raycast(firePoint.position, firePoint.forward, out hitInfo, 30, layerMask))
            {
                hit = hitInfo.point - firePoint.position;
                GameObject Bullet = Instantiate(CryoBulletPrefab, firePoint.position, Quaternion.identity);
                Bullet.GetComponent<Rigidbody>().AddForce(hit.normalized * 1000, ForceMode.Impulse);
            }
                
            Debug.DrawRay(firePoint.position, hit, Color.blue);
            // Set even when the ray misses, so a miss also waits a full interval.
            lastFireTime = Time.time;
        }
            
    }
}
