/*
 * A rocket stays idle until HitTarget launches it toward a point beside the player. In flight it
 * spins, and it is destroyed once it leaves the camera view by a wide margin. It explodes on
 * colliding with the player or a missile, or on passing within 0.4 units of a missile in x and y.
 * Its smoke particles are rotated about the World object each frame. isHitTarget gates all flight
 * behaviour, and isExploded keeps the explosion from running twice.
 */
using UnityEngine;
using System.Collections;

public class BazokaShotController : MonoBehaviour
{
	private bool	isHitTarget;
	private Vector3	targetPosition;
	private Vector3	infTargetVP = new Vector3(3f, 0f, 0f);
	private GameObject flameTrail;
	private GameObject world;
	private Camera	MainCamera;
	private bool	isExploded;
	
	void Awake()
	{
		isHitTarget = false;
		isExploded = false;
	}
	void Start()
	{
		MainCamera = GameObject.FindWithTag("MainCamera").camera;
		world = GameObject.Find("World");
	}
	void FixedUpdate()
	{
		if(isHitTarget)
		{
			rigidbody.AddRelativeTorque(transform.forward*10);
			Vector3 vpPos = MainCamera.WorldToViewportPoint(transform.position);
			// Viewport coordinates span 0 to 1, so the half-screen margin on each side lets the
			// rocket leave the screen fully before it is removed.
			if(vpPos.x > 1.5f || vpPos.x < -0.5f || vpPos.y > 1.5f || vpPos.y < -0.5f)
			{
				Destroy(gameObject);
			}
		}
	}
	void Update()
	{
		if(isHitTarget && !isExploded)
		{
			// Pinning z to the target depth keeps the rocket in the player's plane, so the x/y
			// distance check below holds.
			transform.position = new Vector3(transform.position.x, transform.position.y, targetPosition.z);

			GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
			foreach(GameObject GO_missile in missiles)
			{
				Vector2 distance = new Vector2(GO_missile.transform.position.x, GO_missile.transform.position.y) - new Vector2(transform.position.x, transform.position.y);
				// Once in range, the rocket attaches to that missile so the blast moves with it.
				// Both explode, and break limits this to one missile.
				if(distance.magnitude <= 0.4f)
				{
					transform.parent = GO_missile.transform;
					StartCoroutine(GO_missile.GetComponent<MissileController>().explode());
					StartCoroutine(explode());
					break;
				}
			}
		}

		if(isHitTarget && null != flameTrail)
		{
			ParticleEmitter emitter = flameTrail.transform.FindChild("Smoke Trail").particleEmitter;
			// The pivot is subtracted, the rotation by the WorldDeltaRotation angle is applied,
			// and the pivot is added back. This turns each particle around World rather than
			// around the origin.
			Quaternion tmpRot = Quaternion.Euler(0, GameController.GetInstance().WorldDeltaRotation(), 0);
			
			Particle[] arrP = emitter.particles;
			for(int i = 0; i < arrP.Length; i++)
			{
				arrP[i].position = tmpRot*(arrP[i].position - world.transform.position) + world.transform.position;
			}
			emitter.particles = arrP;
		}
	}

	void	OnCollisionEnter(Collision collision)
	{
		if(isExploded) // already exploded
			return;
		if(collision.collider.gameObject.tag.Equals("Player") ||
		   collision.collider.gameObject.tag.Equals("Missile"))
		{
			// Parenting to the struck object carries the rocket's remaining effects along with it.
			transform.parent = collision.collider.transform;
			StartCoroutine(explode());
		}
	}
	IEnumerator	explode()
	{
		isExploded = true;

		// Only the mesh is hidden; the object stays alive so this coroutine and its audio can
		// finish.
		gameObject.renderer.enabled = false;

		audio.PlayOneShot(GameController.GetInstance().audioClips.AudioMissileExplode);
		// destroy flame trail
		if(null != flameTrail)
		{
			Destroy(flameTrail.transform.FindChild ("Burst").gameObject);
			Destroy(flameTrail.transform.FindChild ("Lightsource").gameObject);
			flameTrail.transform.FindChild ("Smoke Trail").particleEmitter.emit = false;
		}
		
		GameObject player = GameObject.FindWithTag("Player");
		GameObject explosionSrc = player.transform.FindChild("explosion").gameObject;
		// Three copies of the player's "explosion" child are spawned one second apart, with no
		// wait after the last. Their flames are simulated in local space.
		int explosionCount = 3;
		int i = 0;
		while(i < explosionCount)
		{
			GameObject explosion = Instantiate(explosionSrc) as GameObject;
			explosion.transform.position = gameObject.transform.position;
			explosion.transform.FindChild("large flames 1").particleEmitter.useWorldSpace = false;
			explosion.transform.FindChild("large flames 2").particleEmitter.useWorldSpace = false;
			explosion.SetActive(true);
			if(i < explosionCount - 1)
				yield return new WaitForSeconds(1f);
			
			++i;
		}
		// Destruction is delayed 5 seconds so the sound and the last explosion can play out.
		Destroy(gameObject, 5f);
	}
	public void		HitTarget()
	{
		audio.PlayOneShot(GameController.GetInstance().audioClips.AudioMissileLaunch);
		GameObject player = GameObject.FindWithTag("Player");
		targetPosition = player.transform.position;
		// The aim point is shifted along x by twice the player's x scale.
		targetPosition.x += 2*player.transform.localScale.x;
		transform.position = new Vector3(transform.position.x, transform.position.y, targetPosition.z);
		transform.rotation = Quaternion.LookRotation(transform.position - targetPosition);
		rigidbody.isKinematic = false;
		// Z position is frozen and Y/Z rotation is locked, leaving only X rotation free.
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ;
		GetComponent<CapsuleCollider>().isTrigger = false;
		transform.FindChild("Burst").particleEmitter.Emit();
		FlameTrailStart();
		isHitTarget = true;
		// 發射火箭
		Vector3 velocity = (targetPosition - transform.position).normalized;
		if(targetPosition.x > transform.position.x)
			velocity *= -1f;
		// Speed is min(15, 5 + 0.5 × level): level 4 gives 7, and levels 20 and up are capped at
		// 15.
		rigidbody.velocity = velocity * Mathf.Min ( 15f, 5f + 0.5f * GameController.GetInstance().CurrentLevel());
	}
	void	FlameTrailStart()
	{
		flameTrail = transform.FindChild("FlameTrail").gameObject;
		flameTrail.SetActive(true);
	}
}
