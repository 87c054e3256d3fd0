/*
 * Turns its object about local Y at 10 degrees per second.
 */
using UnityEngine;

public class StoneRotator : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
        transform.Rotate(0, 10 * Time.deltaTime, 0);
    }
}
