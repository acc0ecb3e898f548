/*
 * On any collision a bullet paralyses the enemy or cop through their static instances, or freezes
 * the player if it is not a shock bullet, and it is then destroyed whatever it hit.
 */
using UnityEngine;

/// <summary>
/// A cryo or shock shot: paralyses what it hits, then is gone.
/// </summary>
public class Bullet : MonoBehaviour
{
    public bool IsShockBullet;
    public float playerFreezeTime = 5f;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Enemy"))
        {
            // Goes to the static EnemyController instance, not to a component of the object that
            // was hit.
            EnemyController._enemyController.StartParalyzedCor(IsShockBullet ? "Shock" : "Freeze");
        }
        else if (collision.gameObject.CompareTag("Cop"))
        {
            if (IsShockBullet)
                CopController.copController.ParalyzedCorStart("Shock");
            else
                CopController.copController.BlasterShooted();
        }
        else if (collision.gameObject.CompareTag("Player") && !IsShockBullet)
        {
            PlayerController._playerController.Freez(playerFreezeTime);
        }
        Destroy(gameObject);
    }
}
