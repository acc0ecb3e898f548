/*
 * Turns hard impacts of a thrown object into noise that draws the enemy. The object's speed at
 * collision picks a noise level from 1 to 3, which is sent with its position to EnemyController.
 * Start caches the transform, the rigidbody and the hand child transforms.
 */
using UnityEngine;

public class MapObj : MonoBehaviour
{

    [Range(1f,3f)]
    public int _generatedNoise; 

    public float _velocity;
    public Transform _leftHand;
    public Transform _rightHand;
    

    private Rigidbody _rigid;

    private Transform _transform;

    // Start is called before the first frame update
    void Start()
    {
        _transform = transform;
        _rigid = GetComponent<Rigidbody>();
        _rightHand = _transform.Find("RightHand");
        _leftHand = _transform.Find("LeftHand");
  
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        _velocity = _rigid.velocity.magnitude;
        // Impacts below speed 1 are silent and never alert the enemy.
        if (_velocity < 1) {
            return;
        }

        // For example, a speed of 2 gives noise 1, 5 gives noise 2, and 8 gives noise 3.
        if(_velocity >= 1 && _velocity < 3.5f)
        {
            _generatedNoise = 1;
        }
        else if(_velocity >= 3.5f && _velocity < 7)
        {
            _generatedNoise = 2;
        }
        else if(_velocity >= 7)
        {
            _generatedNoise = 3;
        }
        Debug.Log(_velocity + ", " + _generatedNoise);
        EnemyController._enemyController.StartWalkToNoise(_transform.position, _generatedNoise);
        
    }

}
