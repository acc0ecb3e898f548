/// <summary>
/// States an enemy can be in; None is first, so it is the default value.
/// </summary>
public enum EnemyState
{
    None,
    Waiting,
    MoveToWayPoint,
    MoveToNoise,
    RunToPoint,
    Pursuit,
    Dizzy
}
