/*
 * Places objects on the rotating world by cylindrical coordinates, scaled by the background's
 * size.
 */
using UnityEngine;

public class ObjectPositioner : MonoBehaviour {
	static ObjectPositioner instance;		// singleton
	GameObject World;
	GameObject BG;
	GameObject BGCylider;
	GameObject GroundCylinder;

	public static ObjectPositioner GetInstance() {
		return instance;
	}

	void Awake() {
		instance = this;
		World = GameObject.Find ("World");
		BG = GameObject.Find ("World/BG");
		BGCylider = GameObject.Find ("World/BG/BGCylider");
		GroundCylinder = GameObject.Find ("World/BG/GroundCylinder");
	}

	// Positions objects in world in Cylindrical Coordinates
	public void PositionInWorld (GameObject gameObject, float r, float theta, float y) {
		gameObject.transform.parent = World.transform;
		gameObject.transform.localPosition = new Vector3 (BG.transform.localScale.z * r, BG.transform.localScale.y * y, 0);
		// The local placement already carries the world's yaw, so subtracting it makes theta a
		// fixed-space angle: world yaw 30 and theta 90 rotate by 60.
		gameObject.transform.RotateAround (World.transform.position, Vector3.up, -World.transform.localRotation.eulerAngles.y + theta);
	}
}
