/*
 * Spawns a short-lived 2D hitbox at this object's position: a template object with a 1×1
 * BoxCollider2D is cloned, the template destroyed, and the clone lives about one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CoolShot : MonoBehaviour
{
    float shootRange, shotWidth;
    BoxCollider2D shotCollider;

    
    void Start()
    {
        
    }
    void Shot()
    {
        StartCoroutine(InitShot());
    }

    IEnumerator InitShot()
    {
        GameObject bottleShot = new GameObject();
        shotCollider = bottleShot.AddComponent<BoxCollider2D>();
        shotCollider.size = new Vector2(1f, 1f);
        GameObject currShot = Instantiate(bottleShot, transform.position, Quaternion.identity);
        Destroy(bottleShot);
        // The cloned collider stays active only until the end of this frame, then it is disabled
        // and destroyed.
        yield return new WaitForEndOfFrame();
        currShot.GetComponent<BoxCollider2D>().enabled = false;
        Destroy(currShot);
    }

}
