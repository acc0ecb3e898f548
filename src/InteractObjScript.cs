using UnityEngine;
using UnityEngine.Events;

public class InteractObjScript : MonoBehaviour
{
    public UnityEvent interactEvent;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
