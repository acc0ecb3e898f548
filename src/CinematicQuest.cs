/*
 * Runs a scripted cutscene when the player enters this trigger while quest 2 is active. It locks
 * player input and jumping, slides the player to cinematicPosition and turns them to this object's
 * rotation. It then plays the cutscene camera's animation, sends the enemy to cinematicPoint and
 * gives control back. Start must run first, because the coroutine uses the camera, point and
 * Animation it caches. After QuestController finishes the quest, a second coroutine sends the
 * enemy toward the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CinematicQuest : MonoBehaviour, IQuest
{
    public float rotationSpeed = 50f;
    public Camera cinematicCam;
    public Transform cinematicPoint;
    /// <summary>
    /// World position the player is moved to; set in the Inspector, since Start does not assign it.
    /// </summary>
    public Vector3 cinematicPosition;
    private Animation _anim;

    // Start is called before the first frame update
    void Start()
    {
        // Looked up by name and deactivated at once, so this camera only renders between the
        // animation start and the end of the cutscene.
        cinematicCam = GameObject.Find("CinematicCamera").GetComponent<Camera>();
        cinematicCam.gameObject.SetActive(false);
        cinematicPoint = GameObject.Find("CinematicPoint_1").transform;
        _anim = cinematicCam.GetComponent<Animation>();
    }


    void OnTriggerEnter(Collider other)
    {
        // Only the player's own transform counts, and only while the active quest is number 2.
        if (other.transform == PlayerController._playerTransform && QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 2)
        {
            StartCoroutine(Cinematic());
           
        }
    }

    private IEnumerator Cinematic()
    {
        UIElementsController.Instance.uiBlockPanel.SetActive(true);
        AdHintsController.Instance.DisableOutline();
        PlayerController._firstPersonController.controlDisabled = true;
        PlayerController._playerController.jumpDisabled = true;
        // A sitting player is moved to a target 0.3 units below cinematicPosition, and the
        // distance check adds 0.3 back, so the loop ends when the player is within 0.1 of that
        // lowered target. Either way MoveTowards with Time.deltaTime covers about 1 unit per
        // second: a player 2 units away needs roughly 2 seconds.
        if (PlayerController._playerController._animator.GetBool("Sit"))
            while (Vector3.Distance(PlayerController._playerTransform.position + Vector3.up * 0.3f, cinematicPosition) > 0.1f)
            {
                PlayerController._playerTransform.position = Vector3.MoveTowards(PlayerController._playerTransform.position, cinematicPosition - Vector3.up * 0.3f, Time.deltaTime);

                yield return null;
            }
        else
            while (Vector3.Distance(PlayerController._playerTransform.position, cinematicPosition) > 0.1f)
            {
                PlayerController._playerTransform.position = Vector3.MoveTowards(PlayerController._playerTransform.position, cinematicPosition, Time.deltaTime);

                yield return null;
            }

        // Turns at rotationSpeed degrees per second until within 1 degree of this object's
        // forward; with the default 50, a 90 degree turn takes about 1.8 seconds.
        while (Vector3.Angle(PlayerController._playerTransform.forward, transform.forward) > 1f)
        {

            PlayerController._playerTransform.rotation = Quaternion.RotateTowards(PlayerController._playerTransform.rotation, transform.rotation, Time.deltaTime * rotationSpeed);
            yield return null;
        }

        cinematicCam.gameObject.SetActive(true);

        _anim.Play();
        // Blocks the rest of the cutscene until the camera animation has stopped playing.
        while (_anim.isPlaying)
            yield return null;

        EnemyController._enemyController.StartCoroutine(EnemyController._enemyController.RunToPoint(cinematicPoint.position));

        // Waits until the enemy's state is no longer RunToPoint before the enemy faces the player.
        while (EnemyController._enemyController._state == EnemyState.RunToPoint)
        {
            yield return null;
        }
        EnemyController._enemyController._transform.LookAt(PlayerController._playerTransform);
        yield return new WaitForSeconds(1f);
        cinematicCam.gameObject.SetActive(false);
        PlayerController._firstPersonController.controlDisabled = false;
        PlayerController._playerController.jumpDisabled = false;
        UIElementsController.Instance.uiBlockPanel.SetActive(false);
        // Control and UI are restored before the quest is finished with false.
        FinishQuest();
        StartCoroutine(EndQuest());
    }

    private IEnumerator EndQuest()
    {
      
        // Waits one frame. The player's position is read only once, so the enemy runs to where the
        // player stood at that moment.
        yield return null;
        EnemyController._enemyController.StartCoroutine(EnemyController._enemyController.RunToPoint(PlayerController._playerTransform.position));


    }
    public void FinishQuest()
    {
        QuestController.Instance.FinishQuest(false);
     
        
    }
}
