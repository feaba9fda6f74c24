/*
 * Drives one game session. Each frame, Update turns the World object about its vertical axis to
 * make forward motion. It adds a curved ground piece and a human every mountainSpan degrees of
 * turn, and places fuel, missile and coin pickups on time or distance schedules. FixedUpdate moves
 * the player's rigidbody up and down from the control axes. Other objects report pickups, hits and
 * rescues through EventOccured; updateScore turns these into score and level, and a higher level
 * speeds the world and raises later terrain. SetGameState moves the session through STARTED,
 * PLAYING, PAUSED and GAMEOVER and passes each state to the HUD.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameController : MonoBehaviour {
	/// <summary>
	/// These names are the only thing that tells the three kinds of human apart, since all of them
	/// come from one prefab.
	/// </summary>
	public const string HUMAN_LOCAL                    = "HumanLocal";
	public const string HUMAN_FOREIGNER                = "HumanForeigner";
	public const string HUMAN_ADVERS                   = "HumanAdvers";
	/// <summary>
	/// Codes passed to EventOccured. GameOver also stores the crash, rope-cut, out-of-fuel and
	/// bombed codes as gameOverReason.
	/// </summary>
	public const int EVENT_LOCAL_SAVED                 = 1;
	public const int EVENT_LOCAL_KILLED                = 2;
	public const int EVENT_FOREIGNER_SAVED             = 3;
	public const int EVENT_FOREIGNER_KILLED            = 4;
	public const int EVENT_ADVERS_SAVED                = 5;
	public const int EVENT_ADVERS_KILLED               = 6;
	public const int EVENT_FUEL_PICK                   = 7;
	public const int EVENT_MISSILE_PICK                = 8;
	public const int EVENT_COIN_COLLECT                = 9;
	public const int EVENT_MOUNTAIN_CRASH              = 10;
	public const int EVENT_ROPE_CUT                    = 11;
	public const int EVENT_OUT_OF_FUEL                 = 12;
	public const int EVENT_BOMBED                      = 13;
	
	/// <summary>
	/// Values for gameState. Escape in Update steps through them in order.
	/// </summary>
	public const int GAME_STATE_STARTED                = 1;
	public const int GAME_STATE_PLAYING                = 2;
	public const int GAME_STATE_PAUSED                 = 3;
	public const int GAME_STATE_GAMEOVER               = 4;
	
	private const float TOUCH_TIMER                    = 0.2f;
	
	private int gameState;
	
	[System.Serializable]
	public class Prefabs {
		public GameObject MountainLandPrefab;
		public GameObject HumanPrefab;
		public GameObject GerrycanPickPrefab;
		public GameObject MissilePickPrefab;
		public GameObject CoinPrefab;
		public GameObject FlagPrefab;		
		public Color[] ClothTopColors;
		public Color[] ClothBottomColors;
		public Color[] ClothShoesColors;
	}
	public Prefabs prefabs;
	
	private Vector3 speed;//Rotation speed of the world, in degrees/sec
	/// <summary>
	/// Target that speed.x eases toward in Update. updateScore adds 2 to it per level, capped at
	/// topSpeed.x.
	/// </summary>
	private Vector3 nextSpeed;
	/// <summary>
	/// Start replaces this with playerController.topSpeed. Its x is the ceiling for throttle and
	/// for level speed-ups.
	/// </summary>
	private Vector3 topSpeed = new Vector3(35f, 350f, 0);
	
	
	private const float worldZ                         = 20f;//Z of the world and some important positions, to allow faster culling for drawable objects
	
	public GameObject Player;
	public GameObject World;
	public GameObject BG;
	public GameObject Clouds;
	public GameObject BGCylider;
	public GameObject GroundCylinder;
	
	public Camera MainCamera;
	public Camera MiniCamera;
	
	private AudioSource[] audios;
	[System.Serializable]
	public class AudioClips {
		public AudioClip AudioScore;
		public AudioClip AudioSlime01;
		public AudioClip AudioSlime02;
		public AudioClip AudioFuelPick;
		public AudioClip AudioMissilePick;
		public AudioClip AudioRopeUnfold;
		public AudioClip AudioRopeFold;
		public AudioClip AudioLowFuelAlarm;
		public AudioClip AudioHeliLoop;
		public AudioClip AudioHeliCrash;
		public AudioClip AudioHeliOnFire;
		public AudioClip AudioMissileLaunch;
		public AudioClip AudioMissileExplode;
		public AudioClip AudioCoin;
		public AudioClip AudioGameover;
		public AudioClip AudioDrums;
	}
	public AudioClips audioClips;
	
	private float R;//Ground radius
	
	private float worldDeltaRotation;//Rotation delta for the last frame
	/// <summary>
	/// Sum of the world's turn in degrees. It grows in every state, so the missile and coin
	/// schedules count turn made before play starts too.
	/// </summary>
	private double travelledDistance;
	
	private float mountainSpan = 30f;//Amount in degrees to spawn a new piece of ground
	private float lastRotationOnHazard;//When did we last spawned a hazard?
	private Vector3 lastPickPos = Vector3.zero;//Where did we last spawn a pickup?
	private int numberOfHazardsSoFar;
	
	/// <summary>
	/// Fuel uses seconds since level load. Missiles and coins use travelledDistance, in degrees.
	/// </summary>
	private float fuelPickNextTime = 1f;
	private double missilePickNextTime = 20f;
	private double coinNextTime = 10f;
	
	/// <summary>
	/// Level-up quotas. updateScore grows them by the weights below after each level.
	/// </summary>
	public int killLevelStep;
	public int adversKillLevelStep;
	public int saveLevelStep;
	public float killLevelStepWeight;
	public float adversKillLevelStepWeight;
	public float saveLevelStepWeight;
	public float heightWeight;
	
	public float levelStep;
	/// <summary>
	/// level eases toward nextLevel over a few frames. nextLevel jumps by levelStep at once and is
	/// the value used for prizes and the shown level.
	/// </summary>
	private float level;
	private float nextLevel;
	
	/// <summary>
	/// killings and savings reset at each level-up. accKillings and accSavings keep session totals
	/// for sharing.
	/// </summary>
	private int killings;
	private int accKillings;
	private int savings;
	private int accSavings;
	
	private Perlin perlin = new Perlin();
	/// <summary>
	/// Level at which the previous ground piece was built. The next piece blends its height from
	/// this value to the current level so the seam matches.
	/// </summary>
	private float mountainLevel;
	/// <summary>
	/// Noise x offset, advanced by 2 per piece. Vertex x spans -1..1, so piece n samples noise x
	/// from 2n-1 to 2n+1, and the next piece starts where this one ended.
	/// </summary>
	private int deltaX;
	
	/// <summary>
	/// Score gained since the last level-up, compared with the level threshold in updateScore.
	/// </summary>
	private int tempScore;
	public int scorePerForeignerKill;
	public int scorePerForeignerSave;
	public int scorePerLocalKill;
	public int scorePerLocalSave;
	public int scorePerAdversKill;
	public int scorePerAdversSave;
	private int score;
	private int maxScore;
	private bool hasNewHighScore = false;
	
	private int coins;
	
	private int lastScreenWidth;
	private int lastScreenHeight;
	
	public static Vector3 baseSpeed = new Vector3(5f, 250f, 0);
	public Vector2 axesSensitivity;
	
	private PlayerController playerController;
	
	public Controls controls;
	public Texture TextureFireOn;
	public Texture TextureFireOff;
	public Texture TextureRopeOn;
	public Texture TextureRopeOff;
	public Texture TextureNav;
    public Texture TextureNavBG;
	
	private Accelerometer accelerometer;
	public Texture2D Texture2DAdvers;

	private Texture2D Texture2DCountryLocal;
	private Texture2D[] Texture2DCountry;
	
	private System.Random random;
	
	private static GameController instance = null;

	private float touchTimer;
	private bool isMyTouch = false;
	
	private FBFriend nextFriendToBeat;
	
	private int gameOverReason;
	
	private bool isSavingLocal;
	private bool isSavingForeigner;
	private bool isSavingAdvers;
	
	public static GameController GetInstance() {
		return instance;
	}
	
	void Awake() {
		// Set in Awake, before any Start runs, so other components can reach this controller from
		// their own Start.
		instance = this;
		
		Texture2DCountryLocal = PlayMenuController.Texture2DCountryLocal;
		Texture2DCountry = PlayMenuController.Texture2DCountry;
	}
	
	void Start() {
		random = new System.Random();
		
		// Play begins only on a tap or Space in Update. Until then the world still turns and
		// ground keeps spawning.
		SetGameState(GAME_STATE_STARTED);
		
		// Keep the current size so that Update calls OnScreenResize only when the size changes.
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;
		OnScreenResize();
		
		playerController = Player.GetComponent<PlayerController>();
		// The player can only move vertically. Horizontal travel comes from turning the World, not
		// from moving the player.
		Player.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		playerController.Init();
		
		// Sources are used by index in component order: [1] plays one-shot effects and [2] the
		// looping low-fuel alarm.
		audios = gameObject.GetComponents<AudioSource>();
		
		score = 0;
		killings = 0;
		accKillings = 0;
		savings = 0;
		accSavings = 0;
		tempScore = 0;
		// updateScore overwrites and saves this when the session score passes it.
		maxScore = Prefs.LoadBestScore();
		
		//Get friend to beat
		nextFriendToBeat = FacebookController.GetInstance().GetNextFriendToBeat(maxScore);
		
		coins = Prefs.LoadCoins();
		hasNewHighScore = false;
		
		updateHUDInfo();
		
		level = 0;
		nextLevel = 0;
		
		FacebookController.GetInstance().LogEventLevel(nextLevel);
		
		controls = new Controls();
		controls.TextureFireOff = TextureFireOff;
		controls.TextureFireOn = TextureFireOn;
		controls.TextureNav = TextureNav;
	    controls.TextureNavBG = TextureNavBG;
		controls.TextureRopeOff = TextureRopeOff;
		controls.TextureRopeOn = TextureRopeOn;
		accelerometer = new Accelerometer();
		
		topSpeed = playerController.topSpeed;
		baseSpeed = PlayerController.baseSpeed;
		// Steering strength comes from upgrades. speed.y is then multiplied by the rigidbody mass
		// because FixedUpdate uses it as both an impulse and a velocity.
		baseSpeed.y = UpgradeController.GetSteer();
		speed = baseSpeed;
		speed.y *= Player.rigidbody.mass;
		nextSpeed = speed;
		
		// The material is set on the prefab itself, so every ground piece built later takes the
		// theme.
		prefabs.MountainLandPrefab.renderer.material = ThemesController.SelectedTheme.MountainMaterial;
		BGCylider.renderer.material = ThemesController.SelectedTheme.SkyMaterial;
		GameObject themeObjects = Instantiate(ThemesController.SelectedTheme.Objects, Vector3.zero, Quaternion.identity) as GameObject;
		themeObjects.SetActive(true);
		// Moving the theme lights under the camera makes them follow the view instead of staying
		// with the theme object.
		themeObjects.transform.Find("Lights").parent = MainCamera.transform;
		
		// Pre-builds ground before play. Each piece is built between 90 and 120 degrees and then
		// turned about the world centre by th0 = 180, 150, 120, 90, 60, 30, which gives six
		// pieces; the loop stops at 0.
		float th0 = 180f;
		while(th0 > 0) {
			GameObject m1 = generateMountainLand(90.0f, mountainSpan+90.0f);
			m1.transform.RotateAround(World.transform.position, Vector3.up, th0);
			th0 -= mountainSpan;
		}
		
		// Menu sets this flag when leaving a session. It is cleared before showing, so the
		// interstitial plays only once per return from the menu.
		if(Prefs.IsShowAd()) {
			Prefs.SetShowAd(false);
			StartCoroutine(AdMob.ShowInterstitialAdE());
		}
		
		FacebookController.GetInstance().LogEventControlType();
	}
	
	void OnScreenResize() {
		// The viewport corner (1,1) at depth worldZ gives the half-width and half-height of the
		// view at the world's depth. BG is scaled to four half-widths in x and z.
		Vector3 left = MainCamera.ViewportToWorldPoint(new Vector3(1,1,worldZ));
		BG.transform.localScale = new Vector3(left.x*4,left.y,left.x*4);
		
		World.transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, worldZ);
		
		// Takes the radius midway between the two cylinder surfaces. Example: BG z scale 40 and
		// ground z scale 44 give 20 + 0.25*4 = 21, between radii 20 and 22.
		R = 0.5f * BGCylider.transform.localScale.z + 0.25f * (GroundCylinder.transform.localScale.z - BGCylider.transform.localScale.z);//Average Center ligned with ground
		
		//First position world object and center the camera
		Vector3 playerPos = MainCamera.ViewportToWorldPoint(new Vector3(0.25f, 0.75f, 0));
		playerPos.z = worldZ - BG.transform.localScale.z*R;
		Player.transform.position = playerPos;
		
		// Clouds start off the right edge of the view, at 1.2 in viewport x.
		Vector3 pos = MainCamera.ViewportToWorldPoint(new Vector3(1.2f, 0.75f, 0));
		pos.z = worldZ - BG.transform.localScale.z*R;
		Clouds.transform.position = pos;
	}
	
	void FixedUpdate() {
		if(gameState == GAME_STATE_PLAYING) {
			// Vertical physics only. Horizontal speed and tilt are handled in Update.
			Vector3 effectiveSpeed = speed * Time.deltaTime;
			Vector3 axes = controls.GetAxes();
			axes.y *= axesSensitivity.y;
			bool climb = Mathf.Abs(axes.y) >= 0.01f;
			Vector3 pScreenPos = MainCamera.WorldToViewportPoint(Player.transform.position);
			
			// Dropping into the bottom tenth of the screen counts as hitting the mountains.
			if(pScreenPos.y <= 0.1f) {
				playerController.Stall();
				GameOver(EVENT_MOUNTAIN_CRASH);
			}
			
			// At the top edge with no downward input, this pushes the player down. Mathf.Sign(0)
			// is 1, so zero input still gives a downward impulse of effectiveSpeed.y.
			if(pScreenPos.y >= 0.95f && axes.y >= 0) {
				Player.rigidbody.AddForce(0f, -Mathf.Sign(axes.y)*effectiveSpeed.y, 0f, ForceMode.Impulse);
			}
			else if(climb) {
				playerController.SetClimbingSpeed(Mathf.Abs(axes.y));
				// HUD controls accelerate the player through a force of 100 times input. Other
				// control types set the vertical velocity outright.
				if(controls.isControlOnHUD) {
					Player.rigidbody.AddForce(0f, 100 * axes.y * effectiveSpeed.y, 0f);
				}
				else {
					Player.rigidbody.velocity = new Vector3(0f, axes.y * effectiveSpeed.y, 0f);
				}
			}
			else {
				// With no input, vertical velocity decays toward zero by a fraction of deltaTime
				// each step.
				Player.rigidbody.velocity = Vector3.Lerp(Player.rigidbody.velocity, Vector3.zero, Time.deltaTime);
			}
		}
		
	}

	void Update() {
		if(lastScreenWidth != Screen.width || lastScreenHeight != Screen.height) {
			OnScreenResize();
		}
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;
		
		if(Input.GetKeyUp(KeyCode.Escape)) {
			switch(gameState) {
			case GAME_STATE_STARTED: SetGameState(GAME_STATE_PLAYING); break;
			case GAME_STATE_PLAYING: Pause(); break;
			case GAME_STATE_PAUSED: Resume(); break;
			case GAME_STATE_GAMEOVER: Menu(); break;
			}
		}
		
		
		// speed.x eases up to nextSpeed.x and snaps to it once within 0.001. If throttle has
		// pushed speed.x above nextSpeed.x, it is left alone here and only left input brings it
		// down.
		if(nextSpeed.x - speed.x >= 0.001f) {
			speed.x = Mathf.Lerp(speed.x, nextSpeed.x, Time.deltaTime*2);
		}
		else if(speed.x < nextSpeed.x) {
			speed.x = nextSpeed.x;
		}
		
		// The world turns speed.x*deltaTime degrees per frame in every state. While paused,
		// timeScale 0 makes this zero.
		Vector3 effectiveSpeed = speed * Time.deltaTime;
		travelledDistance += effectiveSpeed.x;
		worldDeltaRotation = effectiveSpeed.x;

		World.transform.Rotate(0f, effectiveSpeed.x, 0f);
		// Orbits the mini-map camera about the world centre by the same angle, in the opposite
		// sense.
		MiniCamera.transform.RotateAround(World.transform.position, Vector3.up, -effectiveSpeed.x);
		
		if(gameState == GAME_STATE_PLAYING) {
			if(nextLevel - level >= 0.001f) {
				level = Mathf.Lerp(level, nextLevel, Time.deltaTime*2);
			}
			else {
				level = nextLevel;
			}
			
			//Update fule if needed
			float fuelPerc = playerController.GetFuelPercentage();
			if(fuelPerc <= 0) {
				playerController.Stall();
				GameOver(EVENT_OUT_OF_FUEL);
			}
			else if(fuelPerc <= 0.25f) {
				// The alarm starts once and then loops. EventOccured stops it on a fuel pickup,
				// and GameOver stops it too.
				if(!audios[2].isPlaying) {
					audios[2].clip = audioClips.AudioLowFuelAlarm;
					audios[2].loop = true;
					audios[2].Play();
				}
				HUDController.GetInstance().LowFuelWarning(true);
			}
			
			// Controls must update before GetAxes so this frame's input is read.
			controls.Update();			
			
			//Input from controls
			Vector3 axes = controls.GetAxes();
			axes.x *= axesSensitivity.x;
			axes.y *= axesSensitivity.y;
			bool sideMove = Mathf.Abs(axes.x) >= 0.01f;
			bool climb = Mathf.Abs(axes.y) >= 0.01f;
			
			Vector3 pScreenPos = MainCamera.WorldToViewportPoint(Player.transform.position);
			
			if(pScreenPos.y <= 0.1f) {
				playerController.Stall();
				GameOver(EVENT_MOUNTAIN_CRASH);
			}
			
			// No tilt change at the top edge; FixedUpdate is pushing the player down there.
			if(pScreenPos.y >= 0.95f && axes.y >= 0) {
			}
			else if(climb) {
				playerController.SetClimbingSpeed(Mathf.Abs(axes.y));
				
				// Rolls toward +30 or -30 degrees about z by climb direction. Stronger input turns
				// faster.
				Player.transform.localRotation = Quaternion.Lerp(
					Player.transform.localRotation,
					Quaternion.Euler(Player.transform.localRotation.eulerAngles.x, Player.transform.localRotation.eulerAngles.y, axes.y > 0 ? 30f : -30f),
					Time.deltaTime * Mathf.Abs(axes.y)
				);
			}
			else {
				Player.transform.localRotation = Quaternion.Lerp(
					Player.transform.localRotation,
					Quaternion.Euler(Player.transform.localRotation.eulerAngles.x, Player.transform.localRotation.eulerAngles.y, 0f),
					Time.deltaTime
				);
			}
			
			// Right input raises speed.x toward topSpeed.x. Left input lowers it only down to
			// nextSpeed.x, so the level's base speed is a floor: with nextSpeed.x 10 and speed.x
			// 25, braking eases back toward 10 and never below.
			if(sideMove) {
				if(axes.x > 0) {
					speed.x = Mathf.Lerp(speed.x, topSpeed.x, Time.deltaTime * Mathf.Abs(axes.x));
				}
				else {
					if(speed.x > nextSpeed.x) {
						speed.x = Mathf.Lerp(speed.x, nextSpeed.x, Time.deltaTime * Mathf.Abs(axes.x));
					}
				}
				
				//Pass throttle to heli controller
				playerController.SetHeadingSpeed(speed.x);
				
				effectiveSpeed.x *= Time.deltaTime;
				
				// Pitches toward -20 or +20 degrees about x by throttle direction, and eases back
				// to 0 with no side input.
				Player.transform.localRotation = Quaternion.Lerp(
					Player.transform.localRotation,
			   		Quaternion.Euler(axes.x > 0 ? -20f : 20f, Player.transform.localRotation.eulerAngles.y, Player.transform.localRotation.eulerAngles.z),
					Time.deltaTime * Mathf.Abs(axes.x)
				);
			}
			else {
				Player.transform.localRotation = Quaternion.Lerp(
					Player.transform.localRotation,
					Quaternion.Euler(0f, Player.transform.localRotation.eulerAngles.y, Player.transform.localRotation.eulerAngles.z),
					Time.deltaTime
				);
			}
			
			
			bool fire = controls.IsFire();
			bool rope = controls.IsRope();
			
			//Look for the nearest human on screen in front of the player
			if(fire) {
				GameObject[] hums = GameObject.FindGameObjectsWithTag("Human");
				// Picks the human with the smallest viewport x, among those on screen, at or right
				// of the player and not hanging. If none qualifies, hum stays null and Fire gets
				// null.
				float minDist = 1f;
				GameObject hum = null;
				for(int i=0; i<hums.Length; i++) {
					float dist = MainCamera.WorldToViewportPoint(hums[i].transform.position).x;
					if(dist >= 0 && dist <= 1) {
						if(hums[i].transform.position.x >= Player.transform.position.x && dist <= minDist && !hums[i].GetComponent<HumanController>().IsHanging()) {
							minDist = dist;
							hum = hums[i];
						}
					}
				}
				Player.GetComponent<PlayerController>().Fire(hum);
			}
			
			if(rope) {
				playerController.UnfoldRope();
			}
			
			// Runs after input so that a rope folded this frame completes a pending rescue.
			savingHuman();
			
			updateHUDInfo();
		}
		
		if(gameState == GAME_STATE_STARTED) {
			if((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
				|| Input.GetKeyDown(KeyCode.Space)) {
				//Start game
				SetGameState(GAME_STATE_PLAYING);
			}
		}
		
		
		// Degrees turned since the last spawn, wrapped across 360. Example: last at 350 and now at
		// 20 gives -330 + 360 = 30, which meets a mountainSpan of 30.
		float deltaRotation = World.transform.localRotation.eulerAngles.y - lastRotationOnHazard;
		if(deltaRotation < 0) {
			deltaRotation += 360f;
		}

		if(deltaRotation >= mountainSpan) {
			//Ground
			GameObject m1 = generateMountainLand(90.0f - deltaRotation, 90.0f);
			
			GameObject human = Instantiate(prefabs.HumanPrefab) as GameObject;
			// Draws the kind: up to 0.6 is local (60%), up to 0.85 is foreigner (25%), and the
			// rest is advers (15%).
			float d = (float)random.NextDouble();
			if(d <= 0.6f) {
				human.name = HUMAN_LOCAL;
				human.transform.FindChild("Flag").renderer.material.mainTexture = Texture2DCountryLocal;
				human.transform.FindChild("MinicamFlag").renderer.material.mainTexture = Texture2DCountryLocal;
			}
			else if(d <= 0.85f) {
				human.name = HUMAN_FOREIGNER;
				Texture2D foreignFlag = Texture2DCountry[UnityEngine.Random.Range(0, Texture2DCountry.Length)];
				human.transform.FindChild("Flag").renderer.material.mainTexture = foreignFlag;
				human.transform.FindChild("MinicamFlag").renderer.material.mainTexture = foreignFlag;
			}
			else {
				human.name = HUMAN_ADVERS;
				human.transform.FindChild("Flag").renderer.material.mainTexture = Texture2DAdvers;
				human.transform.FindChild("MinicamFlag").renderer.material.mainTexture = Texture2DAdvers;
			}
			human.transform.FindChild("ClothTop").renderer.material.color = prefabs.ClothTopColors[UnityEngine.Random.Range(0, prefabs.ClothTopColors.Length)];
			human.transform.FindChild("ClothBottom").renderer.material.color = prefabs.ClothBottomColors[UnityEngine.Random.Range(0, prefabs.ClothBottomColors.Length)];
			human.transform.FindChild("ClothShoes").renderer.material.color = prefabs.ClothShoesColors[UnityEngine.Random.Range(0, prefabs.ClothShoesColors.Length)];
			// Placed on radius R at half the rotation step, inside the new ground piece.
			ObjectPositioner.GetInstance().PositionInWorld(human, R, deltaRotation * 0.5f, 0.5f);
			human.SetActive(true);
			// Resets the reference angle, so the next spawn comes after another mountainSpan
			// degrees.
			lastRotationOnHazard = World.transform.localRotation.eulerAngles.y;
			
			if(gameState == GAME_STATE_PLAYING) {
				numberOfHazardsSoFar++;
			}
		}
		
		if(gameState == GAME_STATE_PLAYING || gameState == GAME_STATE_STARTED) {
			if(fuelPickNextTime <= Time.timeSinceLevelLoad) {
				GameObject pick = Instantiate(prefabs.GerrycanPickPrefab) as GameObject;
				float theta = 0;
				ObjectPositioner.GetInstance().PositionInWorld(pick, R, theta, UnityEngine.Random.Range(0.3f, 0.8f));
				// A pickup landing within 5 units in x of the previous one is placed again at
				// theta - 10 with a new random value.
				if(Mathf.Abs(pick.transform.position.x - lastPickPos.x) < 5f) {
					theta -= 10f;
					ObjectPositioner.GetInstance().PositionInWorld(pick, R, theta, UnityEngine.Random.Range(0.3f, 0.8f));
				}
				lastPickPos = pick.transform.position;
				pick.SetActive(true);
				// The gap grows with level up to a cap. With a max fuel of 40, level 0 gives
				// 40*0.125 = 5 s; from level 7 on, (7+1)*0.125 = 1.0 is capped to 0.975, giving 39
				// s.
				fuelPickNextTime = Time.timeSinceLevelLoad + UpgradeController.MaxFuelLevel() * Mathf.Min((level+1)*0.125f, 0.975f);
			}
		}
		if(gameState == GAME_STATE_PLAYING) {
			if(missilePickNextTime <= travelledDistance) {
				GameObject pick = Instantiate(prefabs.MissilePickPrefab) as GameObject;
				float theta = 0;
				ObjectPositioner.GetInstance().PositionInWorld(pick, R, theta, UnityEngine.Random.Range(0.3f, 0.8f));
				if(Mathf.Abs(pick.transform.position.x - lastPickPos.x) < 5f) {
					theta -= 10f;
					ObjectPositioner.GetInstance().PositionInWorld(pick, R, theta, UnityEngine.Random.Range(0.3f, 0.8f));
				}
				lastPickPos = pick.transform.position;
				pick.SetActive(true);
				
				// Next missile after 50*(1+level) degrees of travel: 50 at level 0 and 100 at
				// level 1.
				missilePickNextTime = travelledDistance + 50f * (1+level);
			}
			
			if(coinNextTime <= travelledDistance) {
				GameObject pick = Instantiate(prefabs.CoinPrefab) as GameObject;
				float theta = 0;
				ObjectPositioner.GetInstance().PositionInWorld(pick, R, theta, UnityEngine.Random.Range(0.3f, 0.8f));
				if(Mathf.Abs(pick.transform.position.x - lastPickPos.x) < 5f) {
					theta -= 10f;
					ObjectPositioner.GetInstance().PositionInWorld(pick, R, theta, UnityEngine.Random.Range(0.3f, 0.8f));
				}
				lastPickPos = pick.transform.position;
				pick.SetActive(true);
				
				// Coins come closer as level rises, with a floor of 10 degrees: 90 at level 0, 30
				// at level 2, 10 from level 8.
				coinNextTime = travelledDistance + Mathf.Max(10, 90f / (level+1));
			}
		}
	}
	
	GameObject generateMountainLand(float theta0, float thetaf) {
		//Construze terreno
		float x0 = -1.0f;
		float xf = 1.0f;
		
		float A = (R+0.25f - R)/(xf - x0);
		float B = (thetaf - theta0)/(xf - x0);
		
		float heightFactor = level/heightWeight;
		float lastHeightFactor = mountainLevel/heightWeight;
		
		GameObject mountainInstance = Instantiate(prefabs.MountainLandPrefab) as GameObject;
		mountainInstance.transform.parent = BG.transform;
		mountainInstance.transform.localScale = prefabs.MountainLandPrefab.transform.localScale;
		mountainInstance.transform.localPosition = new Vector3(0f, -1f, 0f);
		
		Mesh mesh = mountainInstance.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		for (int i=0; i<vertices.Length; i++) {
			Vector3 ps = vertices[i];
			
			float r = ps.y * A + R;
			float theta = (ps.x - x0)*B + theta0;
			
			float py = r * Mathf.Sin(theta * Mathf.Deg2Rad);
			float pz = r * Mathf.Cos(theta * Mathf.Deg2Rad);
			
			//Ramps
			if(ps.y <= 0.9f && ps.y >= -0.7f) {
				// k runs from 0 at the left edge to 1 at the right. Height blends from the
				// previous piece's level to the current one, so neighbouring pieces meet at equal
				// height.
				float k = 0.5f * (ps.x + 1f);
				vertices[i].z = Mathf.Max(-0.1f, perlin.Noise(ps.x + deltaX, ps.y) * (k*heightFactor + (1-k)*lastHeightFactor) - vertices[i].y*0.5f);
			}
			else if(ps.y < -0.7f) {
				float k = 0.5f * (ps.x + 1f);
				// Below y -0.7 the height gains a 0.5 lift minus half of y squared. In both bands
				// the height never goes below -0.1, and vertices above y 0.9 keep their z.
				vertices[i].z = Mathf.Max(-0.1f, perlin.Noise(ps.x + deltaX, ps.y) * (k*heightFactor + (1-k)*lastHeightFactor) + 0.5f - vertices[i].y*vertices[i].y*0.5f);
			}
		
			// x and y are replaced by the bent position. z holds the height set above.
			vertices[i].x = py;
			vertices[i].y = pz;
		}
		
		mesh.vertices = vertices;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		// Clearing sharedMesh first makes the collider take the changed vertices when the mesh is
		// assigned again.
		mountainInstance.GetComponent<MeshCollider>().sharedMesh = null;
		mountainInstance.GetComponent<MeshCollider>().sharedMesh = mesh;
		
		deltaX += 2;
		// The next piece blends from this level.
		mountainLevel = level;
		
		return mountainInstance;
	}
	
	public void EventOccured(int eventID) {
		// Events are ignored outside PLAYING, so nothing scores or ends the game twice after game
		// over or while paused.
		if(gameState != GAME_STATE_PLAYING) {
			return;
		}
		
		switch(eventID) {
		case EVENT_FUEL_PICK: {
				audios[2].Stop();
				audios[1].PlayOneShot(audioClips.AudioFuelPick);
				playerController.Fuel();
				HUDController.GetInstance().LowFuelWarning(false);
				updateHUDInfo();
				FacebookController.GetInstance().LogEventEvent("Fuel-Pick");
			}
			break;
		case EVENT_MISSILE_PICK: {
				audios[1].PlayOneShot(audioClips.AudioMissilePick);
				playerController.Reload();
				updateHUDInfo();
				FacebookController.GetInstance().LogEventEvent("Missile-Pick");
			}
			break;
		case EVENT_COIN_COLLECT: {
				audios[1].PlayOneShot(audioClips.AudioCoin);
				coins++;
				Prefs.SaveCoins(coins);
				updateHUDInfo();
				FacebookController.GetInstance().LogEventEvent("Coin-Collect");
			}
			break;
		case EVENT_LOCAL_SAVED: {
				// A save only sets a flag. Scoring waits for savingHuman to see the rope folded.
				isSavingLocal = true;
				FacebookController.GetInstance().LogEventEvent("Local-Saved");
			}
			break;
		case EVENT_LOCAL_KILLED: {
				killings++;
				accKillings++;
				updateScore(scorePerLocalKill);
				FacebookController.GetInstance().LogEventEvent("Local-Killed");
			}
			break;
		case EVENT_FOREIGNER_SAVED: {
				isSavingForeigner = true;
				FacebookController.GetInstance().LogEventEvent("Foreigner-Saved");
			}
			break;
		case EVENT_FOREIGNER_KILLED: {
				// A foreigner kill scores but does not count toward the kill quota.
				updateScore(scorePerForeignerKill);
				FacebookController.GetInstance().LogEventEvent("Foreigner-Killed");
			}
			break;
		case EVENT_ADVERS_SAVED: {
				isSavingAdvers = true;
				FacebookController.GetInstance().LogEventEvent("Advers-Saved");
			}
			break;
		case EVENT_ADVERS_KILLED: {
				killings++;
				accKillings++;
				updateScore(scorePerAdversKill);
				FacebookController.GetInstance().LogEventEvent("Advers-Killed");
			}
			break;
		case EVENT_ROPE_CUT: {
				playerController.Stall();
				GameOver(EVENT_ROPE_CUT);
				FacebookController.GetInstance().LogEventEvent("Rope-Cut");
			}
			break;
		case EVENT_MOUNTAIN_CRASH: {
				GameOver(EVENT_MOUNTAIN_CRASH);
				FacebookController.GetInstance().LogEventEvent("Mountain-Crash");
			}
			break;
		case EVENT_BOMBED: {
				GameOver(EVENT_BOMBED);
				FacebookController.GetInstance().LogEventEvent("Blown-Up");
			}
			break;
		}
	}
	
	private void updateScore(int deltaScore) {
		// A negative delta lowers score but never maxScore. The best score is saved as soon as it
		// is passed.
		score += deltaScore;
		tempScore += deltaScore;
		if(score > maxScore) {
			hasNewHighScore = true;
			maxScore = score;
			Prefs.SaveBestScore(maxScore);
			
			//Get friend to beat
			nextFriendToBeat = FacebookController.GetInstance().GetNextFriendToBeat(maxScore);
		}
		
		// && binds tighter than ||: level up when both quotas are met, or when tempScore reaches
		// the threshold. Example: quotas 5 and 3, advers step 2, scores 10, 20 and 30 give 50 + 40
		// + 90 = 180.
		if(killings >= killLevelStep && savings >= saveLevelStep
			|| tempScore >= killLevelStep*scorePerLocalKill + adversKillLevelStep*scorePerAdversKill + saveLevelStep*scorePerForeignerSave) {
			nextLevel += levelStep;
			
			nextSpeed.x = Mathf.Min(topSpeed.x, nextSpeed.x+2);
			// Example: killLevelStep 5 with weight 1.5 and adversKillLevelStep 2 with weight 0.5
			// give ceil(7.5 + 1) = 9. saveLevelStep 3 with weight 1.2 gives 4.
			killLevelStep = Mathf.CeilToInt(killLevelStep * killLevelStepWeight + adversKillLevelStep *adversKillLevelStepWeight);
			saveLevelStep = Mathf.CeilToInt(saveLevelStep * saveLevelStepWeight);
			
			savings = 0;
			killings = 0;
			tempScore = 0;
			
			FacebookController.GetInstance().LogEventLevel(nextLevel);
			
			//LevelPasser Prize
			StartCoroutine(levelPassPrizeAndCelebration());
		}
		
		// Sound and the "+n" popup appear only for gains.
		if(deltaScore > 0) {
			audios[1].PlayOneShot(audioClips.AudioScore);
			updateHUDInfo();		

			new TextWithZoomFadeEffect(gameObject, "+"+deltaScore, true, 5f);
		}
	}
	
	private IEnumerator levelPassPrizeAndCelebration() {
		audios[1].PlayOneShot(audioClips.AudioDrums);
		// Shows nextLevel+1, matching CurrentLevel.
		new TextWithZoomFadeEffect(gameObject, "Level "+(int)(nextLevel+1f), false, 3f);
		yield return new WaitForSeconds(1.75f);
		// Prize is 10 times the whole part of nextLevel. With levelStep below 1 the first level
		// can give 0, and then the loop and its division do not run.
		int coinPrize = 10 * (int)nextLevel;
		new TextWithZoomFadeEffect(gameObject, "+ "+coinPrize+" Coins", false, 3f);
		int i;
		for(i=coinPrize; i>0; i--) {
			// If play stops mid-award, the coins still owed are added at once so none are lost.
			if(gameState != GAME_STATE_PLAYING) {
				coins += i;
				Prefs.SaveCoins(coins);
				break;
			}

			coins++;
			Prefs.SaveCoins(coins);
			audios[1].PlayOneShot(audioClips.AudioCoin);
			// Waits shrink as the count falls: i*0.25/coinPrize seconds. For 10 coins this runs
			// 0.25, 0.225 … 0.025, for 1.375 s in all.
			yield return new WaitForSeconds(i*0.025f*10/coinPrize);
		}
	}
	
	public float CurrentLevel() {
		return nextLevel+1;
	}
	
	public float CurrentLevelPercentage() {
		// Progress toward the tempScore threshold, capped at 1. Example: 90 of 180 gives 0.5.
		return Mathf.Min(1f, (float)tempScore/(killLevelStep*scorePerLocalKill + adversKillLevelStep*scorePerAdversKill + saveLevelStep*scorePerForeignerSave));
	}
	
	public int Score() {
		return score;
	}
	
	public int BestScore() {
		return maxScore;
	}
	
	public int Coins() {
		// Reads the saved value. Every change to coins in this class saves at once, so it matches
		// the field.
		return Prefs.LoadCoins();
	}
	
	public int Missiles() {
		return playerController.GetMissileCount();
	}
	
	public float FuelPercentage() {
		return playerController.GetFuelPercentage();
	}
	
	private void updateHUDInfo() {
		// HUDController may not exist yet, for example on the first calls from Start, so the call
		// is skipped then.
		if(null != HUDController.GetInstance()) {
			HUDController.GetInstance().UpdateHUDInfo(score, maxScore, playerController.GetMissileCount(), playerController.GetFuelPercentage(), coins);
		}
	}
	
	public FBFriend GetNextFriendToBeat() {
		return nextFriendToBeat;
	}
	
	public void SetGameState(int state) {
		gameState = state;
		
		if(null != HUDController.GetInstance()) {
			HUDController.GetInstance().SetGameState(state);
		}
	}
	
	public int GetGameState() {
		return gameState;
	}
	
	public void Pause() {
		SetGameState(GAME_STATE_PAUSED);
		// timeScale 0 stops every deltaTime-driven motion and FixedUpdate. Resume always sets
		// timeScale back to 1.
		Time.timeScale = 0;
		playerController.Mute(true);
	}
	
	public void Resume() {
		SetGameState(GAME_STATE_PLAYING);
		Time.timeScale = 1;
		playerController.Mute(false);
	}
	
	public int GameOverReason() {
		return gameOverReason;
	}
	
	public void GameOver(int reason) {
		// The state changes first, so EventOccured ignores any events that follow. timeScale stays
		// 1 and the world keeps turning behind the game-over screen.
		SetGameState(GAME_STATE_GAMEOVER);
		gameOverReason = reason;
		audios[2].Stop();
		
		audios[1].PlayOneShot(audioClips.AudioGameover);
		
		FacebookController.GetInstance().UploadHightScore(maxScore);
		FacebookController.GetInstance().LogEventScore(score);
		
		HUDController.GetInstance().TakeScreenshot();
	}
	
	public void Menu() {
		// Menu can be reached while paused, so time is restored before the scene changes. The ad
		// flag is read by Start in the next session.
		Time.timeScale = 1;
		
		//Interstitial ad flag
		MainMenuController.IsLoadAd = true;
		Prefs.SetShowAd(true);
		
		SceneNavigator.GoTo(SceneNavigator.SCENE_MAIN_MENU);
	}
	
	public void ShareScore() {
		FacebookController.GetInstance().ShareScore(score, hasNewHighScore, maxScore, accKillings, accSavings);
	}
	
	public int AccKillings() {
		return accKillings;
	}
	
	public int AccSavings() {
		return accSavings;
	}
	
	
	public void Calibrate() {
		accelerometer.Init();
		controls.Init();
	}
	
	//Complete a rescue once the rope is folded back
	private void savingHuman() {
		if(!isSavingForeigner && !isSavingLocal && !isSavingAdvers) {
			return;
		}
		
		// Only foreigners count toward the save quota. Score uses the first flag set, in the order
		// foreigner, local, advers.
		if(playerController.IsRopeFolded()) {
			if(isSavingForeigner) {
				savings++;
				accSavings++;
			}
			
			updateScore(
				isSavingForeigner ? scorePerForeignerSave : (isSavingLocal ? scorePerLocalSave : scorePerAdversSave)
			);
			
			playerController.DestroyLoad();
			
			// Rescuing an advers still scores, then the player dies and the game ends as bombed.
			if(isSavingAdvers) {
				StartCoroutine(playerController.Die());
				GameOver(EVENT_BOMBED);
			}
			
			// Flags are cleared so one rescue scores only once.
			isSavingForeigner = false;
			isSavingLocal = false;
			isSavingAdvers = false;
		}
	}
	
	public void SetRopeLoad(GameObject load) {
		playerController.SetRopeLoad(load);
	}
	
	public bool IsRopeLoaded() {
		return playerController.IsRopeLoaded();
	}
	
	public float WorldDeltaRotation() {
		// Degrees the world turned in the last Update, for other components to read.
		return worldDeltaRotation;
	}
}
