/*
 * Spins a pickup about its local Y at 50 degrees per second and eases it toward the player once
 * within 1.25 units. It reports EVENT_MISSILE_PICK and vanishes on player contact.
 */
using UnityEngine;

public class MissilePickController : MonoBehaviour {
	GameObject world;
	GameObject player;
	// Use this for initialization
	void Start () {
		world = GameObject.Find ("World");
		player = GameObject.FindWithTag ("Player");
	}
	
	// Update is called once per frame
	void Update () {
		// Removed once its direction from the world centre is 160 degrees or more away from +X.
		if (Vector3.Angle (transform.position - world.transform.position, Vector3.right) >= 160)
			Destroy (gameObject);
		transform.localRotation = Quaternion.Euler (transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y + 50 * Time.deltaTime, transform.localRotation.eulerAngles.z);
		if ((transform.position - player.transform.position).magnitude <= 1.25f)
			transform.position = Vector3.Lerp (transform.position, player.transform.position, Time.deltaTime * 5); 
	}
	
	void OnTriggerEnter  (Collider other) {
		if (other.gameObject.tag.Equals ("Player")) {
			GameController.GetInstance ().EventOccured (GameController.EVENT_MISSILE_PICK);
			Destroy (gameObject);
		}
	}
}
