/*
 * Moves the object 0.05 units per physics step along a random horizontal heading picked at Start.
 */
using UnityEngine;

public class Random_movement : MonoBehaviour {

	private Vector3 dir;
	// Use this for initialization
	void Start () {
		dir = Quaternion.Euler (0f, Random.Range(0f,360f), 0f) * Vector3.forward;
	}

	void FixedUpdate()
	{
		transform.Translate( dir/20);

	}
}
