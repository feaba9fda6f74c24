using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game started by the host in a temporary data folder, its statics fresh, its output captured.</summary>
public sealed class Game : IDisposable {
	public readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public Session Session;
	readonly TextWriter console = Console.Out;

	/// <summary>The game's static fields as they are before any of its code has run.</summary>
	static readonly (FieldInfo, object)[] statics = typeof(GameController).Assembly.GetTypes()
		.Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly)
		.Select(f => (f, f.GetValue(null))).ToArray();

	public Game(string prefsJson = null, string facebookJson = null) {
		Directory.CreateDirectory(Data);
		if (prefsJson != null) File.WriteAllText(Path.Combine(Data, "prefs.json"), prefsJson);
		if (facebookJson != null) File.WriteAllText(Path.Combine(Data, "facebook.json"), facebookJson);
		Start();
	}

	/// <summary>Starts the game again on the same data folder, as a new run of the program.</summary>
	public string Start() {
		foreach (var (field, value) in statics) field.SetValue(null, value);
		return Capture(() => Session = new Session(Data, 1280, 720));
	}

	public string Capture(Action action) {
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>Runs typed commands; returns what they printed.</summary>
	public string Run(params string[] commands) {
		return Capture(() => { foreach (string c in commands) Session.Execute(c); });
	}

	public string Show() { return Run("show"); }
	public string Scene { get { return Engine.SceneName; } }

	public static string[] ToCountries = { "wait 2.5", "click TexturePlayButton" };
	public static string[] ToUpgrade = ToCountries.Concat(new[] { "click TextureNext" }).ToArray();
	public static string[] ToThemes = ToUpgrade.Concat(new[] { "click TextureNext" }).ToArray();
	public static string[] ToScene01 = ToThemes.Concat(new[] { "click TextureNext" }).ToArray();
	public static string[] Playing = ToScene01.Concat(new[] { "key Space" }).ToArray();

	public static GameController Controller { get { return GameController.GetInstance(); } }
	public static GameObject Player { get { return GameObject.FindWithTag("Player"); } }
	public static Vector3 Viewport(GameObject g) { return Controller.MainCamera.WorldToViewportPoint(g.transform.position); }
	public static float WorldTurn { get { return Controller.World.transform.localRotation.eulerAngles.y; } }
	/// <summary>Waits with no bazooka men about (they would end a game that a test is watching for something else).</summary>
	public string Calm(float seconds) {
		string output = "";
		for (float t = 0; t < seconds; t += 0.25f) {
			foreach (GameObject g in Engine.Live().Where(g => g.name == GameController.HUMAN_ADVERS)) UnityEngine.Object.Destroy(g);
			output += Run("wait 0.25");
		}
		return output;
	}

	/// <summary>A human of the given kind on the ground at theta degrees round the world, as GameController places them.</summary>
	public static GameObject Spawn(string kind, float theta) {
		GameObject human = (GameObject)UnityEngine.Object.Instantiate(Scenes.Prefabs.HumanPrefab);
		human.name = kind;
		ObjectPositioner.GetInstance().PositionInWorld(human, 0.55f, theta, -0.9f);
		human.SetActive(true);
		return human;
	}

	/// <summary>Degrees the world has turned in the given seconds.</summary>
	public float Turn(float seconds) {
		float before = WorldTurn;
		Calm(seconds);
		return (WorldTurn - before + 360) % 360;
	}

	/// <summary>Runs frames until the game is over, then until its summary (drawn for the screenshot) is on screen.</summary>
	public string UntilSummary(float seconds = 10) {
		string output = "";
		for (int i = 0; i < seconds * 10 && !Show().Contains("Killed "); i++) output += Run("wait 0.1");
		return output;
	}

	public void Dispose() {
		Console.SetOut(console);
		Directory.Delete(Data, true);
	}
}
