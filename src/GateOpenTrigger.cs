/*
 * Lets a trigger on a parent object open and close the Doors found on its children when
 * DoorChecker colliders enter and leave, in the same way Doors' own trigger does.
 */
using UnityEngine;

public class GateOpenTrigger : MonoBehaviour
{
    public Doors door;
    // Start is called before the first frame update
    void Start()
    {
        door = transform.GetComponentInChildren<Doors>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("DoorChecker"))
        {
            door.OpenDoor(true);
            EnemyController._enemyController.BreakCorStart();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("DoorChecker"))
        {
            door.CloseDoor(true);
        }
    }
}
