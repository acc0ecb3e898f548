/*
 * Opens an electronic lock when one of several tagged throwable objects strikes this object fast
 * enough. The linked ElectronicLockHelper supplies both the bolt state and the opening call, so
 * nothing happens if it is left unassigned.
 */
using UnityEngine;

public class JoystickQuestHelper : MonoBehaviour
{

    public ElectronicLockHelper ElectronicLockHelper;

    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("MapObj") || collision.gameObject.CompareTag("InvObj") || collision.gameObject.CompareTag("Apple") || collision.gameObject.CompareTag("Battery") || collision.gameObject.CompareTag("StickyBullet"))
        {
            if (collision.gameObject.GetComponent<Rigidbody>())
            {
                Debug.Log(collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude);
                // Only speeds strictly above 1 count: a hit at 1.2 opens the lock, while one at
                // exactly 1 does not.
                if(collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude > 1 && ElectronicLockHelper != null)
                {
                    // A bolt that is already open is left alone, so later hits don't call OpenLock
                    // again.
                    if (ElectronicLockHelper.doors.boltLocked)
                    {
                        ElectronicLockHelper.OpenLock();
                    }
                }
            }
        }
    }
}
