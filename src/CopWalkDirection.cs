/// <summary>
/// Two walking directions for a cop, Forward and Back.
/// </summary>
public enum CopWalkDirection
{
    Forward,
    Back
}
