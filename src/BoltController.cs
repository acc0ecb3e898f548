/*
 * Holds a gate bolt's lock state; setting BoltLocked to false plays the object's Animation if it
 * has one, unlocks every listed gate door and finishes the scene's EscapeQuest when one exists.
 */
using UnityEngine;

/// <summary>
/// A gate bolt (tag Bolt). Opening it frees the gate doors it holds.
/// </summary>
public class BoltController : MonoBehaviour
{
    public bool boltLocked = true;
    public Doors[] gateDoors = new Doors[0];

    public bool BoltLocked
    {
        get { return boltLocked; }
        // Setting false again reruns the whole opening, while setting true only changes the field
        // and locks no door again.
        set
        {
            boltLocked = value;
            if (!boltLocked)
            {
                OpenBolt();
            }
        }
    }

    private void OpenBolt()
    {
        Animation anim = GetComponent<Animation>();
        if (anim)
        {
            anim.Play();
        }
        foreach (Doors door in gateDoors)
        {
            door.boltLocked = false;
        }
        EscapeQuest escapeQuest = FindObjectOfType<EscapeQuest>();
        if (escapeQuest)
        {
            escapeQuest.FinishQuest();
        }
    }
}
