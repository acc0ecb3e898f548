using UnityEngine;

public class StickyGun : MonoBehaviour, IWeapon
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Recharge() { }

    public void NextShot()
    {
        
    }
}
