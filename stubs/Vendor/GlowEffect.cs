// Stand-in for the GlowEffect image effect on the player's camera (plain: a component that is only enabled or not).
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
}
