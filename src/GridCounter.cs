using UnityEngine;

public class GridCounter : MonoBehaviour
{
    private static Transform _transform;
    private static int _gridCounter;
    // Start is called before the first frame update
    void Start()
    {
        _transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static int GridCount()
    {
        _gridCounter = _transform.GetComponentsInChildren<UIInventorySlot>().Length;
        return _gridCounter;
    }
}
