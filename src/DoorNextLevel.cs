/*
 * OpenDoor sets fromGame and loads the Loading scene for levelName, once only; later calls do
 * nothing.
 */
using UnityEngine;

public class DoorNextLevel : MonoBehaviour
{
    public string levelName = "Level_2";
    private bool opened;

    public void OpenDoor()
    {
        if (opened) return;
        opened = true;
        SceneController.fromGame = true;
        SceneController.LoadLoadingScene(levelName);
    }
}
