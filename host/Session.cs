// One run of the game under the host: resets the stand-ins, loads SceneSplash and runs typed commands.
using System;
using System.Globalization;
using System.Linq;
using Facebook;
using UnityEngine;

public class Session {
	public Session(string dataPath, int width, int height) {
		// Number formatting is fixed for everything printed later, including colours, rectangles
		// and the game's own text, not only the arguments that F parses.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		FB.Reset();
		ApplifierImpactMobile.Reset();
		com.tellemex.admob.AdMob.Reset();
		Engine.Reset(dataPath, width, height);
		Engine.SceneBuilder = Scenes.Build;
		Scenes.BuildAssets();
		Engine.LoadLevel("SceneSplash");
		Engine.Frame();
		Engine.Frame();
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Game time runs at 60 frames a second, so "wait 1.5" runs 90 frames. Zero or negative seconds
	/// run none, and the loop stops early once the game asks to quit.
	/// </summary>
	void Frames(float seconds) {
		for (int i = (int)Math.Round(seconds * 60); i > 0 && !Engine.QuitRequested; i--) Engine.Frame();
	}

	/// <summary>
	/// Each touch phase gets a frame of its own, so scripts see Began and Ended on separate frames.
	/// After a quit, nothing is sent.
	/// </summary>
	void Touch(TouchPhase phase, float x, float y, float dx = 0, float dy = 0) {
		if (Engine.QuitRequested) return;
		Input.SetTouch(phase, x, y, dx, dy);
		Engine.Frame();
	}

	void Tap(float x, float y) {
		Touch(TouchPhase.Began, x, y);
		Touch(TouchPhase.Ended, x, y);
	}

	/// <summary>Runs one command; false once the game has ended.</summary>
	public bool Execute(string line) {
		// A null separator splits on any whitespace, and a blank line is ignored without ending
		// the session.
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return true;
		try {
			switch (a[0]) {
			case "quit": return false;
			case "wait": Frames(F(a[1])); break;
			case "show": Show(); break;
			case "tap": Tap(F(a[1]), F(a[2])); break;
			case "click": {
				// The optional count picks the nth drawn item whose text contains the word,
				// counting from 1: "click Play 2" taps the centre of the second match.
				int n = a.Length > 2 ? int.Parse(a[2]) : 1;
				GuiItem item = GUI.LastFrame.Where(i => i.Text.Contains(a[1])).Skip(n - 1).FirstOrDefault();
				if (item == null) Console.WriteLine("nothing drawn named " + a[1]);
				else Tap(item.Rect.x + item.Rect.width / 2, item.Rect.y + item.Rect.height / 2);
				break;
			}
			// "drag 100 200 300 200 0.5" runs Began, Moved with delta (200, 0), 30 Stationary
			// frames and Ended, plus the trailing frame below.
			case "drag": {
				float x1 = F(a[1]), y1 = F(a[2]), x2 = F(a[3]), y2 = F(a[4]);
				Touch(TouchPhase.Began, x1, y1);
				Touch(TouchPhase.Moved, x2, y2, x2 - x1, y2 - y1);
				for (int i = (int)Math.Round(F(a[5]) * 60); i > 0; i--) Touch(TouchPhase.Stationary, x2, y2);
				Touch(TouchPhase.Ended, x2, y2);
				break;
			}
			// The key name is matched ignoring case. It is held for one frame and released on the
			// next.
			case "key": {
				KeyCode key = Enum.Parse<KeyCode>(a[1], true);
				Input.SetKey(key, true);
				Engine.Frame();
				Input.SetKey(key, false);
				if (!Engine.QuitRequested) Engine.Frame();
				break;
			}
			// Tilt changes no frame itself; scripts read it on the next frame that runs.
			case "tilt": Input.SetAcceleration(new Vector3(F(a[1]), F(a[2]), F(a[3]))); break;
			case "prefs":
				foreach (var p in PlayerPrefs.All()) Console.WriteLine(p.Key + "=" + p.Value);
				break;
			case "video": ApplifierImpactMobile.SetNextVideo(a[1], a.Length > 2 ? a[2] : null); break;
			case "ad": com.tellemex.admob.AdMob.NextUserAction = a[1]; break;
			case "invite": FB.NextInvite = a[1] == "cancel" ? null : a.Skip(1).ToList(); break;
			default: Console.WriteLine("unknown command: " + a[0]); break;
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
			Console.WriteLine("bad command: " + line);
		}
		// An input ends with one more frame, so that `show` sees what it led to.
		if (new[] { "tap", "click", "drag", "key" }.Contains(a[0]) && !Engine.QuitRequested) Engine.Frame();
		return !Engine.QuitRequested;
	}

	static void Show() {
		Console.WriteLine("scene " + Engine.SceneName);
		GameObject cam = GameObject.FindWithTag("MainCamera");
		foreach (GuiItem item in GUI.LastFrame) Console.WriteLine(item);
		foreach (GameObject g in Engine.Live()) {
			GUIText text = g.GetComponent<GUIText>();
			if (text != null) Console.WriteLine("guitext " + g.name + " \"" + text.text + "\"");
			LineRenderer line = g.GetComponent<LineRenderer>();
			if (line != null && line.positions.Length > 0 && cam != null) {
				// The line's last point is shown in main-camera viewport coordinates, where 0 to 1
				// spans the screen.
				Vector3 end = cam.camera.WorldToViewportPoint(line.positions[line.positions.Length - 1]);
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "line {0} {1} points, end at ({2:F2}, {3:F2})", g.name, line.positions.Length, end.x, end.y));
			}
			GUITexture tex = g.GetComponent<GUITexture>();
			if (tex != null) Console.WriteLine("guitexture " + g.name + " " + (tex.texture != null ? tex.texture.name : "") + " " + tex.color + " " + tex.pixelInset);
		}
		if (cam == null) return;
		foreach (GameObject g in Engine.Live()) {
			// The camera itself is skipped, as are untagged objects with no script, which keeps
			// scenery out of the listing.
			if (g == cam || (g.tag == "Untagged" && g.GetComponent<MonoBehaviour>() == null)) continue;
			Vector3 v = cam.camera.WorldToViewportPoint(g.transform.position);
			// Within a margin of the edges: an object whose centre is just off screen still shows.
			if (v.x >= -0.05f && v.x <= 1.05f && v.y >= -0.05f && v.y <= 1.05f)
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "object {0} tag={1} at ({2:F2}, {3:F2})", g.name, g.tag, v.x, v.y));
		}
	}
}
