// Builds each scene in code, as the Unity editor's scene files would: the objects, names, tags and
// children that the scripts look up, their components and the values a designer sets in the
// inspector. Art is a blank placeholder named after the field it fills.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	static ThemesController.Theme[] themes;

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
		Engine.BuildingAssets = false;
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
}
