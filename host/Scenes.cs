// Builds each scene in code, as the Unity editor's scene files would: the objects, names, tags and
// children that the scripts look up, their components and the values a designer sets in the
// inspector. Art is a blank placeholder named after the field it fills.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	static ThemesController.Theme[] themes;
	public static GameController.Prefabs Prefabs;

	/// <summary>Templates that outlive scene loads: the themes' objects.</summary>
	public static void BuildAssets() {
		Engine.BuildingAssets = true;
		string[] names = { "Desert", "Snow", "Night" };
		themes = new ThemesController.Theme[names.Length];
		for (int i = 0; i < names.Length; i++) {
			GameObject objects = new GameObject("Theme" + names[i] + "Objects");
			new GameObject("Lights").transform.parent = objects.transform;
			objects.SetActive(false);
			themes[i] = new ThemesController.Theme {
				Name = "Theme" + i, DisplayName = names[i], Price = 150 * i, Objects = objects,
				Preview = Blank<Texture2D>("Preview" + names[i]),
				MountainMaterial = Blank<Material>("Mountain" + names[i]), SkyMaterial = Blank<Material>("Sky" + names[i])
			};
		}
		Prefabs = new GameController.Prefabs {
			MountainLandPrefab = MountainLand(), HumanPrefab = Human(),
			GerrycanPickPrefab = Pick<GerrycanController>("GerrycanPick"), MissilePickPrefab = Pick<MissilePickController>("MissilePick"),
			CoinPrefab = Pick<CoinController>("Coin"),
			ClothTopColors = new[] { Color.white, Color.green, new Color(0.8f, 0.1f, 0.1f) },
			ClothBottomColors = new[] { Color.black, new Color(0.2f, 0.2f, 0.6f) },
			ClothShoesColors = new[] { Color.black, new Color(0.4f, 0.25f, 0.1f) }
		};
		Engine.BuildingAssets = false;
	}

	/// <summary>An 11 x 11 grid over [-1, 1] x [-1, 1]; GameController bends it onto the world's ring.</summary>
	static GameObject MountainLand() {
		Mesh grid = new Mesh { name = "Grid" };
		var vertices = new System.Collections.Generic.List<Vector3>();
		var triangles = new System.Collections.Generic.List<int>();
		for (int j = 0; j <= 10; j++)
			for (int i = 0; i <= 10; i++) {
				vertices.Add(new Vector3(-1 + 0.2f * i, -1 + 0.2f * j, 0));
				if (i < 10 && j < 10) triangles.AddRange(new[] { j * 11 + i, j * 11 + i + 1, (j + 1) * 11 + i, j * 11 + i + 1, (j + 1) * 11 + i + 1, (j + 1) * 11 + i });
			}
		grid.vertices = vertices.ToArray();
		grid.triangles = triangles.ToArray();
		GameObject land = Make<MountainLandController>("MountainLand").gameObject;
		land.tag = "Mountain";
		// Turns the grid so that its height (z) points up and its ring lies around the world's axis.
		land.transform.localRotation = Quaternion.Euler(-90, 0, 0);
		land.AddComponent<MeshFilter>().sharedMesh = grid;
		land.AddComponent<MeshCollider>().sharedMesh = grid;
		Part<Renderer>(land, null);
		return land;
	}

	static GameObject Pick<T>(string name) where T : Component {
		GameObject pick = Make<T>(name).gameObject;
		pick.AddComponent<CapsuleCollider>().isTrigger = true;
		Part<Renderer>(pick, null);
		pick.SetActive(false);
		return pick;
	}

	/// <summary>A child named name (or the object itself) with a T; a renderer gets its own material.</summary>
	static T Part<T>(GameObject parent, string name) where T : Component {
		GameObject g = parent;
		if (name != null) {
			g = new GameObject(name);
			g.transform.parent = parent.transform;
		}
		T c = g.AddComponent<T>();
		if (c is Renderer r) r.sharedMaterial = new Material { name = name ?? parent.name };
		return c;
	}

	/// <summary>A projectile's flame: Burst, and an inactive FlameTrail with its smoke, burst and light.</summary>
	static void Flames(GameObject parent) {
		Part<ParticleEmitter>(parent, "Burst");
		GameObject trail = new GameObject("FlameTrail");
		trail.transform.parent = parent.transform;
		Part<ParticleEmitter>(trail, "Smoke Trail");
		Part<ParticleEmitter>(trail, "Burst");
		new GameObject("Lightsource").transform.parent = trail.transform;
		trail.SetActive(false);
	}

	static GameObject Human() {
		GameObject human = Make<HumanController>("Human").gameObject;
		human.tag = "Human";
		human.AddComponent<Rigidbody>();
		human.AddComponent<CapsuleCollider>().radius = 0.4f;
		human.AddComponent<AudioSource>();
		human.AddComponent<Animation>().clips = new[] { "Fire", "Hang", "Explode" };
		Part<Renderer>(human, "MinicamFlag").transform.localPosition = new Vector3(0, 2, 0);
		Renderer flag = Part<Renderer>(human, "Flag");
		flag.transform.localPosition = new Vector3(1, 1.25f, 0);
		flag.gameObject.AddComponent<FlagController>().Human = human;
		flag.gameObject.AddComponent<InteractiveCloth>().mesh = new Mesh { name = "Cloth", vertices = new[] { Vector3.zero, Vector3.right, Vector3.up } };
		foreach (string cloth in new[] { "ClothTop", "ClothBottom", "ClothShoes" }) Part<Renderer>(human, cloth);
		Part<ParticleEmitter>(human, "Blood1");
		Part<ParticleEmitter>(human, "Blood2");
		GameObject bazoka = new GameObject("Bazoka");
		bazoka.transform.parent = human.transform;
		Part<ParticleEmitter>(bazoka, "Fluffy Smoke");
		GameObject shot = Make<BazokaShotController>("BazokaShot", human.transform).gameObject;
		shot.tag = "BazokaShot";
		shot.transform.localPosition = new Vector3(0, 0.5f, 0);
		Rigidbody shotBody = shot.AddComponent<Rigidbody>();
		shotBody.isKinematic = true;
		shotBody.useGravity = false;
		shot.AddComponent<CapsuleCollider>().isTrigger = true;
		shot.GetComponent<CapsuleCollider>().radius = 0.2f;
		shot.AddComponent<AudioSource>();
		Part<Renderer>(shot, null);
		Flames(shot);
		shot.SetActive(false);
		human.SetActive(false);
		return human;
	}


	public static void Build(string scene) {
		switch (scene) {
		case "SceneSplash": Make<SplashScreenController>("SplashScreen"); break;
		case "SceneMainMenu": {
			MainMenuController menu = Make<MainMenuController>("MainMenu");
			menu.GUITextMaxScore = Make<GUIText>("MaxScore");
			menu.MainCamera = Make<Camera>("Main Camera");
			menu.MainCamera.tag = "MainCamera";
			break;
		}
		case "SceneCountries": Make<PlayMenuController>("PlayMenu"); break;
		case "SceneUpgrade": Make<UpgradeController>("Upgrade").CoinText = Make<GUIText>("CoinText"); break;
		case "SceneThemes": Make<ThemesController>("Themes").Themes = themes; break;
		case "SceneRanking": Make<RankingController>("Ranking"); break;
		case "Scene01": Scene01(); break;
		default: Console.WriteLine("Scene " + scene + " is not built here"); break;
		}
	}

	static T Blank<T>(string name) where T : UnityEngine.Object { return (T)Blank(typeof(T), name); }

	static UnityEngine.Object Blank(Type type, string name) {
		UnityEngine.Object o = type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(64, 64)
			: (UnityEngine.Object)Activator.CreateInstance(type);
		o.name = name;
		return o;
	}

	/// <summary>A new object holding a T whose unset art fields get placeholders named after them.</summary>
	static T Make<T>(string name, Transform parent = null) where T : Component {
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		T c = g.GetComponent<T>() ?? g.AddComponent<T>();
		Fill(c);
		return c;
	}

	static void Fill(object target) {
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type t = f.FieldType;
			if (f.GetValue(target) != null) continue;
			if (t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Font) || t == typeof(Material))
				f.SetValue(target, Blank(t, f.Name));
			else if (t == typeof(GUIStyle))
				f.SetValue(target, new GUIStyle());
			else if (t.IsNested && t.IsClass && !t.IsArray && t.GetConstructor(Type.EmptyTypes) != null) {
				object inner = Activator.CreateInstance(t);
				Fill(inner);
				f.SetValue(target, inner);
			}
		}
	}

	/// <summary>The game: the world ring, the helicopter with its rope and missiles, cameras and HUD.</summary>
	static void Scene01() {
		Camera main = Make<Camera>("Main Camera");
		main.tag = "MainCamera";
		main.orthographicSize = 5; // the screen is 10 units high
		Camera mini = Make<Camera>("Mini Camera");
		mini.transform.position = new Vector3(0, 30, 20);
		mini.transform.rotation = Quaternion.Euler(90, 0, 0);
		GameObject world = new GameObject("World");
		GameObject bg = new GameObject("BG");
		bg.transform.parent = world.transform;
		Renderer sky = Part<Renderer>(bg, "BGCylider");
		Part<Renderer>(bg, "GroundCylinder").transform.localScale = new Vector3(1.2f, 1, 1.2f);
		GameObject clouds = new GameObject("Clouds");

		GameObject gameObject = new GameObject("GameController");
		PlayerController player = Make<PlayerController>("Player");
		player.tag = "Player";
		player.gameController = gameObject;
		player.topSpeed = new Vector3(35, 350, 0); // fastest world turn, degrees a second
		Rigidbody body = player.gameObject.AddComponent<Rigidbody>();
		body.mass = 10; // scales the climb force and the stall's spin
		body.useGravity = false;
		player.gameObject.AddComponent<CapsuleCollider>().radius = 0.8f; // wider than its missiles' mounts
		player.gameObject.AddComponent<AudioSource>();
		Part<Renderer>(player.gameObject, "Chopper");
		Part<Renderer>(player.gameObject, "ChopperBack");
		foreach (string side in new[] { "MissileL", "MissileR" }) {
			MissileController missile = Make<MissileController>(side, player.transform);
			missile.transform.localPosition = new Vector3(side == "MissileL" ? -0.3f : 0.3f, -0.3f, 0);
			Rigidbody missileBody = missile.gameObject.AddComponent<Rigidbody>();
			missileBody.isKinematic = true;
			missileBody.useGravity = false;
			CapsuleCollider missileCollider = missile.gameObject.AddComponent<CapsuleCollider>();
			missileCollider.isTrigger = true;
			missileCollider.radius = 0.2f;
			missile.gameObject.AddComponent<AudioSource>();
			Part<Renderer>(missile.gameObject, null);
			Flames(missile.gameObject);
		}
		GameObject explosion = new GameObject("explosion");
		explosion.transform.parent = player.transform;
		Part<ParticleEmitter>(explosion, "large flames 1");
		Part<ParticleEmitter>(explosion, "large flames 2");
		explosion.SetActive(false);
		GameObject fire = new GameObject("Fire1");
		fire.transform.parent = player.transform;
		fire.SetActive(false);

		RopeController rope = Make<RopeController>("Rope", player.transform);
		rope.transform.localPosition = new Vector3(0, -0.5f, 0);
		rope.gameController = gameObject;
		rope.MinRopeSize = 4;      // segments left when the rope is folded
		rope.MinCutLength = 0.3f;  // a segment stretched this far (0.2 at rest) cuts the rope
		rope.gameObject.AddComponent<LineRenderer>();
		rope.gameObject.AddComponent<AudioSource>();
		player.Rope = rope.gameObject;
		Rigidbody[] capsules = new Rigidbody[2];
		for (int i = 0; i < 2; i++) {
			GameObject capsule = new GameObject("Capsule0" + i);
			capsule.transform.parent = rope.transform;
			capsule.transform.localPosition = new Vector3(0, -0.2f * i, 0);
			capsule.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			capsules[i] = capsule.AddComponent<Rigidbody>();
			capsules[i].mass = 0.01f;
			capsules[i].useGravity = false;
			capsule.AddComponent<CapsuleCollider>().isTrigger = true;
			capsule.AddComponent<HingeJoint>();
		}
		capsules[0].hingeJoint.connectedBody = capsules[1];
		player.gameObject.AddComponent<HingeJoint>().connectedBody = capsules[0];

		GameController game = gameObject.AddComponent<GameController>();
		for (int i = 0; i < 3; i++) gameObject.AddComponent<AudioSource>();
		game.prefabs = Prefabs;
		game.Player = player.gameObject;
		game.World = world;
		game.BG = bg;
		game.Clouds = clouds;
		game.BGCylider = sky.gameObject;
		game.GroundCylinder = bg.transform.Find("GroundCylinder").gameObject;
		game.MainCamera = main;
		game.MiniCamera = mini;
		// A level is passed by 2 kills and a rescue, or by their score; each level asks for more.
		game.killLevelStep = 2;
		game.adversKillLevelStep = 1;
		game.saveLevelStep = 1;
		game.killLevelStepWeight = 1.5f;
		game.adversKillLevelStepWeight = 1;
		game.saveLevelStepWeight = 1.5f;
		game.heightWeight = 4;   // mountains grow by a quarter of their noise each level
		game.levelStep = 1;
		// Points per event: a rescued foreigner and a killed bazooka man are worth most, a killed foreigner least.
		game.scorePerForeignerKill = 1;
		game.scorePerForeignerSave = 10;
		game.scorePerLocalKill = 5;
		game.scorePerLocalSave = 2;
		game.scorePerAdversKill = 10;
		game.scorePerAdversSave = 0;
		game.axesSensitivity = new Vector2(1, 2); // speed-up rate and climb strength of the controls
		Fill(game);
		HUDController hud = gameObject.AddComponent<HUDController>();
		Fill(hud);
		hud.Minicamera = mini;
		foreach (FieldInfo f in typeof(HUDController).GetFields()) {
			if (f.FieldType == typeof(GUIText)) f.SetValue(hud, Make<GUIText>(f.Name));
			if (f.FieldType == typeof(GUITexture)) f.SetValue(hud, Make<GUITexture>(f.Name));
		}
		gameObject.AddComponent<ObjectPositioner>();
	}
}
