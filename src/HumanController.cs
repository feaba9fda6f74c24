/*
 * Drives one human on the ground. Start picks its kind from the object name. Update then turns it
 * toward the player, lets the HumanAdvers kind fire once while it crosses a band of the screen,
 * and removes it once it reaches the far side of the world. Touching the collider named
 * Capsule_Last hooks it there, and all three update methods keep it pinned below that collider;
 * touching the player calls Die. The isDieing and isExploding flags, set by Die and Explode, stop
 * turning, firing, z-snapping and the marker drawn in OnGUI. Rescue and death events go to the
 * GameController singleton.
 */
using UnityEngine;
using System;

public class HumanController : MonoBehaviour {

	/// <summary>
	/// Hanging offset below the hooked collider, in multiples of the human's own y scale: a scale
	/// of 2 puts it 3.4 units below.
	/// </summary>
	private const float hangingProportion = 1.7f;

	private GameObject player;
	private GameObject world;
	private Camera MainCamera;

	private GameObject bazoka;

	/// <summary>
	/// Collider hooked in OnCollisionEnter; while it is set and isHanging holds, the update methods
	/// copy its position.
	/// </summary>
	private GameObject capsuleLast;

	private GameObject minicamFlag;
	private Quaternion minicamFlagRotation;

	private bool isHanging = false;
	private bool isExploding = false;
	private bool isDieing = false;
	private bool hasFired = false;

	private const int HUMAN_LOCAL = 1;
	private const int HUMAN_FOREIGNER = 2;
	private const int HUMAN_ADVERS = 3;

	private int humanType;

	/// <summary>
	/// Right edge, in viewport x, of the band where the HumanAdvers kind fires; the left edge is
	/// fixed at 0.4.
	/// </summary>
	private float firePos;
	
	/// <summary>
	/// Time of the previous OnGUI pass, so the marker's bob advances by real elapsed time.
	/// </summary>
	private float lastTime;
	private float deltaY;
	private float deltaYD;
	private bool deltaYIsPing;
	
	void Start () {
		player = GameObject.FindWithTag("Player");
		world = GameObject.Find("World");
		MainCamera = GameObject.FindWithTag("MainCamera").camera;

		minicamFlag = transform.FindChild("MinicamFlag").gameObject;
		minicamFlagRotation = Quaternion.Euler(90, 180, 0);

		isHanging = false;
		isExploding = false;
		isDieing = false;
		hasFired = false;

		bazoka = transform.FindChild("Bazoka").gameObject;

		// Any other name leaves humanType at 0, so no type-specific event is ever sent. Only the
		// HumanAdvers kind keeps its bazooka and shot children.
		if(name.Equals("HumanLocal")) {
			humanType = HUMAN_LOCAL;
			Destroy(transform.FindChild("BazokaShot").gameObject);
			Destroy(bazoka);
		} else if(name.Equals("HumanForeigner")) {
			humanType = HUMAN_FOREIGNER;
			Destroy(transform.FindChild("BazokaShot").gameObject);
			Destroy(bazoka);
		} else if(name.Equals("HumanAdvers")) {
			humanType = HUMAN_ADVERS;
			animation.wrapMode = WrapMode.Once;
			animation.Play("Fire");
			// The band narrows as levels rise, capped at level 5: level 1 gives 1 - 0.075 = 0.925,
			// level 2 gives 0.85, and level 5 or above gives 0.625.
			firePos = 1f - 0.075f*Mathf.Min(5f, GameController.GetInstance().CurrentLevel());
		}
	}

	void Update () {
		// Removes the human once the direction from the world's centre to it is at least 160
		// degrees from +X, near the far side of the world.
		if(Vector3.Angle(transform.position - world.transform.position, Vector3.right) >= 160) {
			Destroy(gameObject);
		}

		// Forces a fixed world rotation every frame so the flag does not turn with the body.
		minicamFlag.transform.rotation = minicamFlagRotation;

		if(!isExploding && !isDieing) {
			if(humanType == HUMAN_ADVERS && GameController.GetInstance().GetGameState() == GameController.GAME_STATE_PLAYING) {
				Vector3 viewportCoord = MainCamera.WorldToViewportPoint(transform.position);
				// Fire checks hasFired, so staying inside the band still fires only once.
				if(viewportCoord.x > 0.4f && viewportCoord.x < firePos) {
					Fire();
				}
			}

			float rotationY = 0;
			// Faces the side the player is on; lerping by deltaTime spreads the turn over many
			// frames.
			if(player.transform.position.x >= transform.position.x) {
				rotationY =  -90;
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, rotationY, 0), Time.deltaTime);
			} else {
				rotationY = 90;
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, rotationY, 0), Time.deltaTime);
			}
		}

		// Position is pinned here and again in FixedUpdate and LateUpdate, so the human stays
		// below the collider in every phase.
		if(isHanging && capsuleLast != null) {
			transform.position = new Vector3(capsuleLast.transform.position.x, capsuleLast.transform.position.y - transform.localScale.y*hangingProportion, capsuleLast.transform.position.z);
		}

		if(!isExploding && !isHanging && !isDieing) {
			// Within 0.5 units of the player in x, the human is moved into the player's z plane.
			if(Mathf.Abs(transform.position.x - player.transform.position.x) <= 0.5f) {
				transform.position = new Vector3(transform.position.x, transform.position.y, player.transform.position.z);
			}
		}

	}

	void FixedUpdate() {
		if(isHanging && capsuleLast != null) {
			transform.position = new Vector3(capsuleLast.rigidbody.transform.position.x, capsuleLast.rigidbody.transform.position.y - transform.localScale.y*hangingProportion, capsuleLast.rigidbody.transform.position.z);
		}
	}

	void LateUpdate() {
		if(isHanging && capsuleLast != null) {
			transform.position = new Vector3(capsuleLast.transform.position.x, capsuleLast.transform.position.y - transform.localScale.y*hangingProportion, capsuleLast.transform.position.z);
		}
	}

	void OnGUI() {
		if(!isExploding && !isDieing) {
			Vector3 screenPos = GameController.GetInstance().MainCamera.WorldToScreenPoint(transform.position);
		
			if(screenPos.x >= 0 && screenPos.x <= Screen.width) {
				float markSize = Screen.height*0.1f;
				float halfMarkSize = markSize*0.5f;
				
				// Advances the bob by the time since the previous OnGUI call, so lastTime must be
				// updated right after.
				HUDController.PingPong(ref deltaY, 0, 30, ref deltaYD, ref deltaYIsPing, 10, 10, Time.time - lastTime);
				lastTime = Time.time;
				// GUI y grows downward while screen points grow upward, so the point above the
				// Flag child is flipped with Screen.height and raised by deltaY.
				float y = Screen.height - deltaY - GameController.GetInstance().MainCamera.WorldToScreenPoint(transform.FindChild("Flag").position + Vector3.one*1.5f).y;
				// The icon is chosen by object name, not humanType: a lifesaver for
				// HumanForeigner, a skull for every other name.
				if(gameObject.name.Equals("HumanForeigner")) {
					GUI.DrawTexture(new Rect(screenPos.x - halfMarkSize, y, markSize, markSize), HUDController.GetInstance().TextureLifesaver);
				} else {
					GUI.DrawTexture(new Rect(screenPos.x - halfMarkSize, y, markSize, markSize), HUDController.GetInstance().TextureSkull);
				}
			}
		}
	}

	void OnCollisionEnter(Collision collision) {
		// Hooking needs the game playing, a hit by Capsule_Last, an unloaded rope and a human not
		// already hooked, dying or exploding. This branch is checked first, so the player branch
		// runs only when it fails.
		if(GameController.GetInstance().GetGameState() == GameController.GAME_STATE_PLAYING && collision.collider.gameObject.name.Equals("Capsule_Last") &&
		   !GameController.GetInstance().IsRopeLoaded() && !isExploding && !isDieing && !isHanging) {
			if(humanType == HUMAN_FOREIGNER) {
				GameController.GetInstance().EventOccured(GameController.EVENT_FOREIGNER_SAVED);
			} else if(humanType == HUMAN_LOCAL) {
				GameController.GetInstance().EventOccured(GameController.EVENT_LOCAL_SAVED);
			} else if(humanType == HUMAN_ADVERS) {
				bazoka.SetActive(false);
				GameController.GetInstance().EventOccured(GameController.EVENT_ADVERS_SAVED);
			}
			// Near-zero mass, so the hooked body adds almost nothing to collisions with the rope.
			rigidbody.mass = 0.001f;
			capsuleLast = collision.collider.gameObject;
			GameController.GetInstance().SetRopeLoad(gameObject);
			// Snaps into place at once instead of waiting for the next update.
			transform.position = new Vector3(capsuleLast.transform.position.x, capsuleLast.transform.position.y - transform.localScale.y*hangingProportion, capsuleLast.transform.position.z);
			animation.wrapMode = WrapMode.Loop;
			animation.Play("Hang");
			isHanging = true;
		} else if(collision.collider.gameObject.tag.Equals("Player") && !isDieing && !isExploding) {
			Die();
		}
	}

	public bool IsHanging() {
		return isHanging;
	}

	/// <summary>
	/// Die sends a kill event only while the game is playing and destroys the object one second
	/// later. Explode sends its event in any state, pushes harder, turns the blood emitters on
	/// continuously and never destroys the object itself.
	/// </summary>
	public void Die() {
		tag = "Untagged";
		// Picks one of the two slime clips with even odds.
		audio.PlayOneShot(UnityEngine.Random.Range(0, 1.0f) > 0.5f ? GameController.GetInstance().audioClips.AudioSlime01 : GameController.GetInstance().audioClips.AudioSlime02);
		transform.FindChild("Blood1").particleEmitter.Emit(50);
		transform.FindChild("Blood2").particleEmitter.Emit(50);
		animation.wrapMode = WrapMode.ClampForever;
		animation.Play("Explode");
		rigidbody.AddExplosionForce(UnityEngine.Random.Range(1f, 5f), transform.position, 1, UnityEngine.Random.Range(1f, 3f), ForceMode.Impulse);
		isDieing = true;
		if(GameController.GetInstance().GetGameState() == GameController.GAME_STATE_PLAYING) {
			if(humanType == HUMAN_LOCAL) {
				GameController.GetInstance().EventOccured(GameController.EVENT_LOCAL_KILLED);
			} else if(humanType == HUMAN_FOREIGNER) {
				GameController.GetInstance().EventOccured(GameController.EVENT_FOREIGNER_KILLED);
			} else if(humanType == HUMAN_ADVERS) {
				GameController.GetInstance().EventOccured(GameController.EVENT_ADVERS_KILLED);
			}
		}
		Destroy(gameObject, 1f);
	}

	public void Explode() {
		tag = "Untagged";
		audio.PlayOneShot(UnityEngine.Random.Range(0, 1.0f) > 0.5f ? GameController.GetInstance().audioClips.AudioSlime01 : GameController.GetInstance().audioClips.AudioSlime02);
		transform.FindChild("Blood1").particleEmitter.emit = true;
		transform.FindChild("Blood2").particleEmitter.emit = true;
		animation.wrapMode = WrapMode.ClampForever;
		animation.Play("Explode");
		rigidbody.AddExplosionForce(UnityEngine.Random.Range(5f, 10f), transform.position, 1, UnityEngine.Random.Range(3f, 7f), ForceMode.Impulse);
		isExploding = true;
		if(humanType == HUMAN_LOCAL) {
			GameController.GetInstance().EventOccured(GameController.EVENT_LOCAL_KILLED);
		} else if(humanType == HUMAN_FOREIGNER) {
			GameController.GetInstance().EventOccured(GameController.EVENT_FOREIGNER_KILLED);
		} else if(humanType == HUMAN_ADVERS) {
			GameController.GetInstance().EventOccured(GameController.EVENT_ADVERS_KILLED);
		}
	}

	/// <summary>
	/// Cloning the BazokaShot child and placing the clone under the human's parent leaves the shot
	/// free of the human's transform; the clone copies the child's pose and is activated before
	/// HitTarget.
	/// </summary>
	public void Fire() {
		if(hasFired) {
			return;
		}
		hasFired = true;
		GameObject bazokaShot = transform.FindChild("BazokaShot").gameObject;
		GameObject bazokaShotC = Instantiate(bazokaShot) as GameObject;
		bazokaShotC.transform.position = bazokaShot.transform.position;
		bazokaShotC.transform.rotation = bazokaShot.transform.rotation;
		bazokaShotC.transform.parent = transform.parent;
		bazokaShotC.SetActive(true);
		bazokaShotC.GetComponent<BazokaShotController>().HitTarget();

		bazoka.transform.FindChild("Fluffy Smoke").particleEmitter.Emit();
	}
}
