/*
 * An IWeapon whose Recharge and NextShot bodies are empty, like Blaster.
 */
using UnityEngine;

public class Shocker : MonoBehaviour, IWeapon
{
    public void Recharge() { }

    public void NextShot() { }
}
