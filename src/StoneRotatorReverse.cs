/*
 * Turns its object about local Y at 10 degrees per second, reversed.
 */
using UnityEngine;

public class StoneRotatorReverse : MonoBehaviour {

    void Start()
    {
         
    }

    void Update()
    {
        transform.Rotate(0, 10 * Time.deltaTime * -1, 0);
    }
}
