/// <summary>
/// Enums for traps: who set one, its kind, whether it is active and its charge state.
/// </summary>
public enum WhoSetTheTrap
{
    player,
    enemy
}

public enum TrapType
{
    SoundTrap,
    CryoTrap,
    ElectroTrap
}

public enum TrapStatus
{
    notActive,
    active
}

public enum TrapChargeStatus
{
    charged,
    discharged,
    doublePower
}
