/*
 * Drives a missile from launch to removal. HitTarget turns the resting body into a physics
 * projectile. FixedUpdate then pushes it toward its target or an off-screen point, and Update
 * drags its smoke along with the turning world. The first contact with anything but the player
 * starts explode, which stops physics, blasts the nearest Human and plays three staggered
 * explosions. The isHitTarget and isExploded flags gate every step, so HitTarget must be called
 * first.
 */
using UnityEngine;
using System.Collections;

public class MissileController : MonoBehaviour {
	bool isHitTarget;
	GameObject target;
	/// <summary>
	/// Fallback aim point in viewport space: three screen widths to the right, on the bottom edge.
	/// </summary>
	Vector3 infTargetVP = new Vector3 (3, 0, 0);
	GameObject flameTrail = null;
	GameObject world = null;
	Camera MainCamera = null;
	bool isExploded = false;
	// Use this for initialization
	void Awake () {
		isHitTarget = false;
		isExploded = false;
		// Tag missiles to detect collision with player
		gameObject.tag = "Missile";
	}
	
	// Use this for initialization
	void Start () {
		world = GameObject.Find ("World");
	}
	
	// Update is called once per frame
	void Update () {
		if (isHitTarget && null != flameTrail) {
			ParticleEmitter smokeTrail = flameTrail.transform.FindChild ("Smoke Trail").particleEmitter;
			Particle [] particles = smokeTrail.particles;
			Quaternion rot = Quaternion.Euler (0, GameController.GetInstance ().WorldDeltaRotation (), 0);
			for (int i = 0; i < particles.Length; i++) {
				// Turns each smoke particle about the world's centre by this frame's world turn,
				// so the trail stays with the scenery; the array is a copy and must be written
				// back.
				particles [i].position = rot * (particles [i].position - world.transform.position) + world.transform.position;
			}
			smokeTrail.particles = particles;
		}
	}
	
	void FixedUpdate () {
		if (isHitTarget && !isExploded) {
			Vector3 targetWP;
			if (target != null)
				targetWP = target.transform.position;
			else {
				// With no target, aim off screen, and replace z with the player's depth.
				targetWP = MainCamera.ViewportToWorldPoint(infTargetVP);
				targetWP.z = GameObject.FindWithTag("Player").transform.position.z;
			}
			rigidbody.AddForce ((targetWP - transform.position).normalized * 10);
			rigidbody.AddTorque (10, 0, 0);
			// A viewport x above 1.5 is half a screen past the right edge, where a missed missile
			// is removed.
			if (MainCamera.WorldToViewportPoint (transform.position).x > 1.5f)
				Destroy (gameObject);
		}
	}

	void OnCollisionEnter (Collision collision) {
		if (isExploded)
			return;
		if (!collision.collider.gameObject.tag.Equals ("Player")) {
				StartCoroutine (explode ());
		}
	}

	public IEnumerator explode () {
		// Set first so that later contacts and the steering in FixedUpdate stop at once.
		isExploded = true;
		Vector3 expPos = gameObject.transform.position;
		gameObject.renderer.enabled = false;
		if (rigidbody != null) {
			Destroy (rigidbody);
		}
		Destroy (collider);
		audio.PlayOneShot (GameController.GetInstance ().audioClips.AudioMissileExplode);
		if (null != flameTrail) {
			Destroy (flameTrail.transform.FindChild("Burst").gameObject);
			Destroy (flameTrail.transform.FindChild("Lightsource").gameObject);
			flameTrail.transform.FindChild ("Smoke Trail").particleEmitter.emit = false;
		}

		// Kill the nearest human to the missile blast
		GameObject killedHuman = null;
		// Starts above the 10-unit search radius so any Human hit qualifies; with <=, a tie goes
		// to the later collider.
		float nearestDistance = 1000;
		Collider[] colliders = Physics.OverlapSphere (expPos, 10.0f);
		foreach (Collider hit in colliders) {
			if (hit && hit.rigidbody && hit.tag.Equals ("Human")) {
				float distance = (transform.position - hit.transform.position).magnitude;
				if (distance <= nearestDistance) {
					nearestDistance = distance;
					killedHuman = hit.gameObject;
				}
			}			
		}
		if (killedHuman != null) {
			killedHuman.GetComponent<HumanController>().Explode();
		}
		GameObject player = GameObject.FindWithTag ("Player");
		// Parented to the world so the explosions move with the scenery.
		transform.parent = world.transform;
		GameObject explosionSrc = player.transform.FindChild ("explosion").gameObject;
		int explosionCount = 3;
		for (int i = 0; i < explosionCount; ++i) {
			GameObject explosion = Instantiate (explosionSrc) as GameObject;
			explosion.transform.parent = transform;
			explosion.transform.localPosition = Vector3.zero;
			explosion.transform.FindChild("large flames 1").particleEmitter.useWorldSpace = false;
			explosion.transform.FindChild("large flames 2").particleEmitter.useWorldSpace = false;
			explosion.SetActive (true);
			// Waits only between bursts, so explosions start at 0, 1 and 2 seconds; the human goes
			// at 3 and the missile, with its explosion children, at 4.
			if (i < explosionCount - 1)
				yield return new WaitForSeconds (1.0f);
		}
		if (killedHuman != null)
			Destroy (killedHuman, 1.0f);
		Destroy (gameObject, 2.0f);
	}
	
	// Create rigidbody to launch it
	public void HitTarget(GameObject target) {
		audio.PlayOneShot (GameController.GetInstance ().audioClips.AudioMissileLaunch);
		this.target = target;
		MainCamera = GameObject.FindWithTag ("MainCamera").camera;
		rigidbody.isKinematic = false;
		// Only rotation about X stays free, and it is driven by the torque in FixedUpdate.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		GetComponent<CapsuleCollider> ().isTrigger = false;
		transform.FindChild ("Burst").particleEmitter.Emit();
		// The trail appears half a second after launch; until then Update has no smoke to move.
		Invoke ("FlameTrailStart", 0.5f);
		isHitTarget = true;
	}

	void FlameTrailStart () {
		flameTrail = transform.FindChild("FlameTrail").gameObject;
		flameTrail.SetActive (true);
	}

}
