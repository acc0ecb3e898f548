/*
 * Copies the attached Rigidbody's speed, the magnitude of its velocity, into a public field every
 * frame.
 */
using UnityEngine;

public class VelocityMeter : MonoBehaviour
{
    public float _velocity;
    Rigidbody _rigid;
    void Start()
    {
        _rigid = GetComponent<Rigidbody>();
    }

    void Update()
    {
        _velocity = _rigid.velocity.magnitude;
    }
}
