/*
 * Gives a drawer the Doors open and close calls, but slides it in local space between startPos and
 * openedPos instead of rotating it. It keeps the same opened and onProcess guards. Enemies and
 * locked drawers get no special rules.
 */
using System.Collections;
using UnityEngine;

public class DrawerController : Doors
{
    public Transform transformDrawer;

    /// <summary>
    /// Taken from the local position at start only if the drawer starts closed; otherwise it keeps
    /// its inspector value.
    /// </summary>
    public Vector3 startPos;

    public Vector3 openedPos;
    void Start()
    {
        transformDrawer = transform;
        if (!opened)
        {
            startPos = transformDrawer.localPosition;
        }
    }

    public override void OpenDoor(bool enemy)
    {
        // A locked drawer never opens, and the key is not checked here.
        if (opened || locked || onProcess) return;
        StartCoroutine(OpenDrawer(Clips.Drawer));
        onProcess = true;
    }

    public override void CloseDoor(bool enemy)
    {
        if (!opened || onProcess) return;
        StartCoroutine(CloseDrawer(Clips.Drawer));
        onProcess = true;
    }

    private IEnumerator OpenDrawer(Clips clip)
    {
        AudioController.Instance.PlaySound(clip);
        while (Vector3.Distance(transformDrawer.localPosition, openedPos)>0.01f)
        {
            // MoveTowards with Time.deltaTime as the step slides the drawer at one unit per
            // second; the loop ends within 0.01 of the target.
            transformDrawer.localPosition =
                Vector3.MoveTowards(transformDrawer.localPosition, openedPos, Time.deltaTime);
            yield return null;
        }

        opened = true;
        onProcess = false;
        
    }

    private IEnumerator CloseDrawer(Clips clip)
    {
        AudioController.Instance.PlaySound(clip);
        while (Vector3.Distance(transformDrawer.localPosition, startPos)>0.01f)
        {
            transformDrawer.localPosition =
                Vector3.MoveTowards(transformDrawer.localPosition, startPos, Time.deltaTime);
            yield return null;
        }

        opened = false;
        onProcess = false;
    }

    
    void Update()
    {
        
    }
}
