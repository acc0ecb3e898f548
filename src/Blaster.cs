/*
 * Both IWeapon members, Recharge and NextShot, have empty bodies here.
 */
using UnityEngine;

public class Blaster : MonoBehaviour, IWeapon
{
    public void Recharge() { }

    public void NextShot() { }
}
