/// <summary>
/// Sound effects; each audio clip is named after its member.
/// </summary>
public enum Clips
{
    None,
    Button,
    DoorOpen,
    DoorClose,
    LockedDoor,
    Drawer,
    BlasterCharge
}
