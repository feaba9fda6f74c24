/*
 * Destroys a hazard once its z position moves past the World object's z position.
 */
using UnityEngine;

public class HazardController : MonoBehaviour {
	
    private GameObject World;

    void Start() {
        World = GameObject.Find ("World");
    }

	void Update () {
        if (transform.position.z > World.transform.position.z) {
            Destroy (gameObject);
        }
	}
}
