/*
 * A component whose Start and Update are both empty, adding no behaviour.
 */
using UnityEngine;

public class PEDestoryTimed : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
