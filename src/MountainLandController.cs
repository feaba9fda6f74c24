/*
 * Deletes scenery once the world's rotation has carried its yaw to 180 degrees or more.
 */
using UnityEngine;

public class MountainLandController : MonoBehaviour {
	GameObject World;
	// Use this for initialization
	void Start () {
		World = GameObject.Find ("World");
	}
	
	// Update is called once per frame
	void Update () {
		if (transform.rotation.eulerAngles.y >= 180)
			Destroy (gameObject);
	}
}
