/*
 * Drives a Game test harness with scripted commands such as wait, click, tap, drag, key, ad and
 * prefs, then checks the current scene name, the text of the last drawn GUI frame (from Show), the
 * logged output and the saved prefs. Each test builds its own Game in a using block, sometimes
 * seeded with a JSON prefs string. The tests walk the menus in order: splash, main menu,
 * countries, upgrades, themes and the first level. ListRows and Countries help read modal lists
 * and map country indices to names.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests {
	/// <summary>
	/// Escaping makes the search literal, so quotes and the '?' in "button \"?\"" are not read as
	/// regex syntax.
	/// </summary>
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	[Fact]
	public void SplashStartsAdsThenOpensMainMenuLoggingOpenAndSetupOnce() {
		using Game game = new Game();
		Assert.Equal("SceneSplash", game.Scene);
		Assert.True(AdMob.IsInterstitialAdReady());
		// 2.5 seconds of simulated time is enough for the splash to hand over to the main menu.
		string output = game.Run("wait 2.5");
		Assert.Equal("SceneMainMenu", game.Scene);
		Assert.Contains("app event: Open", output);
		Assert.Contains("app event: Setup 1 Version=" + FacebookController.APP_VERSION, output);
		// Start reruns the game on the same prefs, and the second run must log Open again but no
		// Setup event.
		game.Start();
		output = game.Run("wait 2.5");
		Assert.Contains("app event: Open", output);
		Assert.DoesNotContain("Setup", output);
	}

	[Fact]
	public void MainMenuShowsBestAndButtonsOpensUrlsAndQuitsOnEscape() {
		using Game game = new Game("{\"Best\":42}");
		game.Run("wait 2.5");
		string screen = game.Show();
		foreach (string part in new[] { "TextureHomeScreenScene", "TextureGameLogo", "label \"Best: 42\"", "button \"TexturePlayButton\"",
				"button \"TextureRateButton\"", "button \"TextureAbout\"", "button \"TextureLeaderboard\"" })
			Assert.Contains(part, screen);
		Assert.Contains("OpenURL: market://details?id=", game.Run("click TextureRateButton"));
		string urls = "";
		// Each pass reopens the About window and taps the next label row.
		for (int i = 1; i <= 3; i++) {
			game.Run("click TextureAbout");
			Assert.Contains("window", game.Show());
			// Skip(i) takes the (i+1)-th label of the frame, and the tap at its top plus 10 lands
			// inside that row.
			GuiItem row = GUI.LastFrame.Where(item => item.Kind == "label").Skip(i).First();
			urls += game.Run("tap 900 " + (row.Rect.y + 10));
		}
		// Three distinct OpenURL lines mean each of the three rows opens a different URL.
		Assert.Equal(3, urls.Split('\n').Where(l => l.StartsWith("OpenURL:")).Distinct().Count());
		// A tap at (100, 100) falls outside the About window and must close it.
		game.Run("click TextureAbout", "tap 100 100");
		Assert.DoesNotContain("window", game.Show());
		game.Run("key Escape");
		Assert.True(Engine.QuitRequested);
	}

	/// <summary>The rows of the open list (a modal window) that the last frame drew.</summary>
	static string[] ListRows() {
		// TakeWhile stops at the first item drawn outside the window's horizontal span, so only
		// items drawn right after the window and inside it count as rows.
		GuiItem window = GUI.LastFrame.First(i => i.Kind == "window");
		return GUI.LastFrame.SkipWhile(i => i != window).TakeWhile(i => i.Rect.x >= window.Rect.x && i.Rect.xMax <= window.Rect.xMax)
			.Where(i => i.Kind == "label").Select(i => i.Text).ToArray();
	}

	/// <summary>
	/// The country list is a comma-separated text resource, and the tests address it by index.
	/// </summary>
	static string[] Countries() { return Resources.Load("Textures/Flags/_countries").ToString().Split(','); }

	[Fact]
	public void CountriesAreChosenFromTheListSavedAndKeptAcrossVisitsAndRuns() {
		using Game game = new Game();
		game.Run(Game.ToCountries);
		string[] countries = Countries();
		string screen = game.Show();
		// Pins the list order, so the index-based checks below refer to these countries.
		Assert.Equal(new[] { "Egypt", "United Kingdom", "United States of America", "Germany", "France", "Italy" }, new[] { 58, 210, 211, 73, 68, 95 }.Select(i => countries[i]));
		// (549, 380) is where the local country label sits, and later checks use the same spot to
		// find the chosen country.
		Assert.Contains("label \"Egypt\" (549, 380", screen);
		foreach (int index in new[] { 58, 210, 211, 73, 68, 162, 95 }) {
			Assert.Contains("label \"" + countries[index] + "\"", screen);
			Assert.Contains("texture \"" + countries[index].Replace(' ', '_') + "\"", screen);
		}
		// Clicking the local country's label by its first word opens the country list.
		game.Run("click " + countries[58].Split(' ')[0]);
		string firstRow = ListRows()[0];
		// Dragging upward by 200 pixels scrolls the list, so its first visible row must change.
		game.Run("drag 640 300 100 100 0.1");
		Assert.NotEqual(firstRow, ListRows()[0]);
		string picked = ListRows()[3];
		game.Run("click " + picked.Split(' ')[0]);
		Assert.DoesNotContain("window", game.Show());
		Assert.Contains("label \"" + picked + "\" (549, 380", game.Show());
		string output = game.Run("click TextureNext");
		Assert.Contains("app event: Countries 1 Local=" + picked.Replace(' ', '_'), output);
		Assert.Equal("SceneUpgrade", game.Scene);
		// The picked country becomes the local texture, and slot 5 holds index 95, which is Italy
		// by the order pinned above.
		Assert.Equal(picked.Replace(' ', '_'), PlayMenuController.Texture2DCountryLocal.name);
		Assert.Equal(countries[95].Replace(' ', '_'), PlayMenuController.Texture2DCountry[5].name);
		// The choice is saved as its index in the country list.
		Assert.Contains("cl=" + System.Array.IndexOf(countries, picked), game.Run("prefs"));
		game.Run("click TexturePrevious");
		Assert.Contains("label \"" + picked + "\" (549, 380", game.Show());
		// After a restart the choice must still be there, so it is read back from prefs.
		game.Start();
		game.Run(Game.ToCountries);
		Assert.Contains("label \"" + picked + "\" (549, 380", game.Show());
		game.Run("click TexturePrevious");
		Assert.Equal("SceneMainMenu", game.Scene);
	}

	[Fact]
	public void UpgradesAreBoughtWithCoinsAndControlTypeAndAdCoinsAreSaved() {
		using Game game = new Game("{\"Coins\":260,\"Rope\":11}");
		game.Run(Game.ToUpgrade);
		string screen = game.Show();
		foreach (string part in new[] { "label \" x 260 (Get More Coins ...)\"", "button \"TextureFuel\"", "button \"TextureHandling\"",
				"button \"TextureAmmo\"", "button \"TextureRope\"", "label \"100 coins\"", "label \"150 coins\"", "label \"200 coins\"",
				"label \"Max Level\"", "TextureProgressRed", "TextureProgressGreen", "label \"Control Type (Joystick): \"" })
			Assert.Contains(part, screen);
		Assert.Equal(4, Count(screen, "button \"?\""));
		// Buying fuel costs 100 coins, so 260 becomes 160 and Fuel rises to level 2.
		Assert.Contains("app event: Upgrade 1 Type=Fuel Level=Fuel-2", game.Run("click TextureFuel"));
		Assert.Contains("Coins=160\nCountriesFlag=1\nFuel=2", game.Run("prefs"));
		// Neither click may log an Upgrade, and the prefs checks below confirm that coins, Fuel
		// and Rope stay unchanged.
		Assert.DoesNotContain("Upgrade", game.Run("click TextureFuel", "click TextureRope"));
		Assert.Contains("Coins=160\nCountriesFlag=1\nFuel=2", game.Run("prefs"));
		Assert.Contains("Rope=11", game.Run("prefs"));
		// The first "?" button opens the fuel help window, and Ok closes it.
		game.Run("click ?");
		Assert.Contains("This will upgrade your fuel tank.", game.Show());
		game.Run("click Ok");
		Assert.DoesNotContain("window", game.Show());
		// Choosing the accelerometer saves Ctrls=1, and choosing the HUD joystick saves Ctrls=0.
		game.Run("click TextureControlsAccOff");
		Assert.Contains("label \"Control Type (Accelerometer): \"", game.Show());
		Assert.Contains("Ctrls=1", game.Run("prefs"));
		game.Run("click TextureControlsHUDOff");
		Assert.Contains("Ctrls=0", game.Run("prefs"));
		game.Run("click Get");
		Assert.Equal(new[] { "Show Ad", "Login to Facebook", "Invite Facebook friend" }, ListRows());
		Assert.Contains("GetMoreCoins 1 Type=Admob-Show-Ad", game.Run("ad click", "click Show"));
		Assert.Contains("box \"Congratulations! You have just won 10 coins.\"", game.Show());
		// A second ad awards 5 coins, so 160 + 10 + 5 gives the 175 checked below.
		game.Run("click Ok", "ad close", "click Get", "click Show", "wait 0.1");
		Assert.Contains("box \"Congratulations! You have just won 5 coins.\"", game.Show());
		Assert.Contains("Coins=175", game.Run("prefs"));
		game.Run("click Ok", "wait 0.1");
		Assert.DoesNotContain("window", game.Show());
		game.Run("click TextureNext");
		Assert.Equal("SceneThemes", game.Scene);
		game.Run("click TexturePrevious", "click TexturePrevious");
		Assert.Equal("SceneCountries", game.Scene);
	}

	[Fact]
	public void ThemesAreSwipedBoughtAndChosen() {
		using Game game = new Game("{\"Coins\":200}");
		game.Run(Game.ToThemes);
		string screen = game.Show();
		// x 325 is the centred preview slot and x 1093 is the next slot to the right.
		Assert.Contains("texture \"PreviewDesert\" (325", screen);
		Assert.Contains("texture \"PreviewSnow\" (1093", screen);
		Assert.Contains("label \"150 Coins\"", screen);
		// Swiping right on the first theme leaves Desert centred.
		game.Run("drag 300 400 1000 400 0.1", "wait 1");
		Assert.Contains("texture \"PreviewDesert\" (325", game.Show());
		game.Run("drag 1000 400 300 400 0.1", "wait 1");
		screen = game.Show();
		Assert.Contains("texture \"PreviewSnow\" (325", screen);
		Assert.Contains("texture \"TextureLock\" (552", screen);
		// Clicking the locked Snow preview buys it: 200 − 150 leaves 50 coins and saves
		// TM_Theme1=1.
		game.Run("click PreviewSnow");
		Assert.DoesNotContain("texture \"TextureLock\" (552", game.Show());
		Assert.Contains("Coins=50", game.Run("prefs"));
		Assert.Contains("TM_Theme1=1", game.Run("prefs"));
		// With 50 coins left, clicking Night changes neither coins nor prefs and stays on the
		// themes scene.
		game.Run("drag 1000 400 300 400 0.1", "wait 1", "drag 1000 400 300 400 0.1", "wait 1", "click PreviewNight");
		Assert.Contains("texture \"PreviewNight\" (325", game.Show());
		Assert.Contains("Coins=50", game.Run("prefs"));
		Assert.DoesNotContain("TM_Theme2", game.Run("prefs"));
		Assert.Equal("SceneThemes", game.Scene);
		game.Run("drag 300 400 1000 400 0.1", "wait 1");
		// Clicking an owned theme logs it, selects it and loads Scene01.
		string output = game.Run("click PreviewSnow");
		Assert.Contains("app event: Theme 1 ID=Theme1 Name=Theme1-Snow", output);
		Assert.Equal("Snow", ThemesController.SelectedTheme.DisplayName);
		Assert.Equal("Scene01", game.Scene);
	}

	[Fact]
	public void EscapeGoesBackOneMenu() {
		using Game game = new Game();
		game.Run(Game.ToThemes);
		foreach (string scene in new[] { "SceneUpgrade", "SceneCountries", "SceneMainMenu" }) {
			game.Run("key Escape");
			Assert.Equal(scene, game.Scene);
		}
		game.Run(Game.ToThemes);
		// Holding Escape for half a second moves back only one scene, so a held key acts once.
		Input.SetKey(KeyCode.Escape, true);
		game.Run("wait 0.5");
		Input.SetKey(KeyCode.Escape, false);
		Assert.Equal("SceneUpgrade", game.Scene);
	}
}
