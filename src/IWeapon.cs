/// <summary>
/// A weapon that can be recharged and fire its next shot.
/// </summary>
public interface IWeapon
{
    void Recharge();
    void NextShot();
}
