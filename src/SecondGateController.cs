using UnityEngine;

/// <summary>
/// Marks the night gate's doors.
/// </summary>
public class SecondGateController : MonoBehaviour
{
}
