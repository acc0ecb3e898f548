/*
 * Keeps the minimap camera yPosition units above the player every frame. It looks straight down
 * and turns with the player's heading, so the map rotates with the player.
 */
using UnityEngine;

public class MinimapCameraController : MonoBehaviour
{

    public Transform miniMapCam;
    public float yPosition = 30;
    public float startYPosValue;



    // Start is called before the first frame update
    void Start()
    {
        miniMapCam = GameObject.Find("MiniMapCam").transform;
        startYPosValue = yPosition;
    }

    // Update is called once per frame
    void Update()
    {
        miniMapCam.position = PlayerController._playerTransform.position + Vector3.up*yPosition;
        // A pitch of 90 points the camera down, and the yaw copies only the player's y rotation.
        miniMapCam.rotation = Quaternion.Euler(90f, PlayerController._playerTransform.eulerAngles.y, 0f);
    }
}
