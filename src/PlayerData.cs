using UnityEngine;

public class PlayerData : MonoBehaviour
{
    public static Vector3 _playerPosition;
    public static Vector3 _lastSightPosition;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
