/*
 * Spins the object in place every frame, about its own up axis and then its own right axis, at 100
 * degrees per second each.
 */
using UnityEngine;

public class CubeFlagController : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
        transform.RotateAround (transform.position, transform.up, Time.deltaTime * 100f);
        transform.RotateAround (transform.position, transform.right, Time.deltaTime * 100f);
	}
}
