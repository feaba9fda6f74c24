/*
 * Checks flight, world and round flow through the Game fixture: the start hint and turning world,
 * mountains and humans on the ground, joystick and tilt control, the HUD, pickups, fuel, crashes,
 * pause, the game-over summary and sharing, escape handling, fuel percentage, event scoring and
 * game-over reasons. Tests reach play with the fixture's command sequences and steer by dragging
 * from the pad point or by tilting. They measure movement with viewport positions and Turn, the
 * degrees the world rotates over a calm interval. Some tests call GameController methods directly
 * to set state, and one sets PlayerController's private fuelTime by reflection.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {
	/// <summary>
	/// Drags start here: 100 points lower in y climbs, 100 points higher descends, and 100 points
	/// to either side changes the speed.
	/// </summary>
	const string Pad = "178 542";

	[Fact]
	public void GameStartsWithTheHintWhileTheWorldTurnsAndATapStartsIt() {
		using Game game = new Game("{\"Ctrls\":1}");
		game.Run(Game.ToScene01);
		Assert.Contains("texture \"TextureTapControlAcc\"", game.Show());
		float turn = Game.WorldTurn;
		// Before the first tap the world still turns, by more than 60 degrees in 16 seconds, and
		// the state stays STARTED.
		game.Run("wait 16");
		Assert.True(Game.WorldTurn > turn + 60);
		Assert.Contains("object MountainLand", game.Show());
		Assert.Contains(Engine.Live(), g => g.tag == "Human");
		Assert.Equal(GameController.GAME_STATE_STARTED, Game.Controller.GetGameState());
		game.Run("tap 640 360");
		Assert.Equal(GameController.GAME_STATE_PLAYING, Game.Controller.GetGameState());
		game.Start();
		// Set after Start so the restarted run reads the new control choice when the scene loads.
		PlayerPrefs.SetInt("Ctrls", 0);
		game.Run(Game.ToScene01);
		Assert.Contains("texture \"TextureTapControlHUD\"", game.Show());
	}

	[Fact]
	public void MountainsLeaveAfterHalfATurnAndHumansKeepStandingOnTheGround() {
		using Game game = new Game();
		game.Run(Game.ToScene01);
		GameObject[] first = GameObject.FindGameObjectsWithTag("Mountain");
		game.Run("wait 45");
		// Every mountain present at the start has been removed after 45 seconds.
		Assert.All(first, m => Assert.True(m == null));
		Assert.InRange(GameObject.FindGameObjectsWithTag("Mountain").Length, 1, first.Length + 1);
		GameObject[] humans = Engine.Live().Where(g => g.tag == "Human" && Game.Viewport(g).x > 0.3f && Game.Viewport(g).x < 1).ToArray();
		Assert.NotEmpty(humans);
		// Humans on the right part of the screen stay near its bottom edge, between viewport y
		// -0.02 and 0.1.
		Assert.All(humans, h => Assert.InRange(Game.Viewport(h).y, -0.02f, 0.1f));
	}

	[Fact]
	public void JoystickClimbsDescendsAndSetsTheSpeed() {
		using Game game = new Game();
		game.Run(Game.Playing);
		float y = Game.Viewport(Game.Player).y;
		game.Run("drag " + Pad + " 178 442 1");
		game.Calm(0.5f);
		float up = Game.Viewport(Game.Player).y;
		Assert.True(up > y + 0.05);
		game.Run("drag " + Pad + " 178 642 2");
		game.Calm(1);
		Assert.True(Game.Viewport(Game.Player).y < up - 0.05);
		// Turn in one second at the starting speed, the baseline for the speed drags that follow.
		float slow = game.Turn(1);
		game.Run("drag " + Pad + " 278 542 3");
		// Dragging right for three seconds more than doubles the turn rate.
		Assert.True(game.Turn(1) > 2 * slow);
		Assert.True(PlayerController.GetInstance().GetNormalizedHeadingSpeed() > 0.5f);
		game.Run("drag " + Pad + " 78 542 6");
		// Dragging left brings the rate back to between 0.9 and 1.2 times the baseline.
		Assert.InRange(game.Turn(1), slow * 0.9f, slow * 1.2f);
		game.Run("drag " + Pad + " 178 442 4");
		// Holding the climb for four seconds takes the player above viewport y 0.9; three calm
		// seconds later it has dropped below.
		Assert.True(Game.Viewport(Game.Player).y > 0.9f);
		game.Calm(3);
		Assert.True(Game.Viewport(Game.Player).y < 0.9f);
		// A finger moved steadily, 10 points a frame for 5 frames, moves the knob 50 points of the pad's 128.
		Input.SetTouch(TouchPhase.Began, 178, 542);
		// Each step is one 0.02-second frame, and the y position ends at 492 after five moved
		// frames.
		game.Run("wait 0.02");
		for (int i = 1; i <= 65; i++) {
			Input.SetTouch(i <= 5 ? TouchPhase.Moved : TouchPhase.Stationary, 178, 542 - 10 * Mathf.Min(i, 5), 0, i <= 5 ? -10 : 0);
			game.Run("wait 0.02");
		}
		// Read after 65 frames, 60 of them with the finger stationary.
		Assert.InRange(Game.Controller.controls.GetAxes().y, 0.09f, 0.1f);
	}

	[Fact]
	public void TiltClimbsAndDescendsWithAccelerometerControl() {
		using Game game = new Game("{\"Ctrls\":1}");
		game.Run(Game.Playing);
		float y = Game.Viewport(Game.Player).y;
		// A tilt of 0.5 on y climbs, and -0.5 descends.
		game.Run("tilt 0 0.5 0");
		game.Calm(2);
		float up = Game.Viewport(Game.Player).y;
		Assert.True(up > y + 0.02);
		game.Run("tilt 0 -0.5 0");
		game.Calm(3);
		Assert.True(Game.Viewport(Game.Player).y < up - 0.02);
	}

	[Fact]
	public void HudShowsScoreBestLevelFuelMissilesCoinsAndTheFriendToBeat() {
		using Game game = new Game("{\"Best\":100,\"Coins\":7,\"FB1stLogin\":1}", FacebookTests.Store);
		game.Run("wait 2.5", "click TextureLeaderboard", "click TextureMenu");
		game.Run(Game.Playing.Skip(1).ToArray());
		string screen = game.Show();
		// Each fragment must appear on the drawn HUD; the fuel bar's third rectangle value is 149
		// at the start.
		foreach (string part in new[] { "label \"0\"", "label \" / Best: 120\"", "label \"Level: 1\"", "label \" x 1\"", "label \" x 7\"",
				"texture \"TextureFuelGreen\" (48, 113, 149", "label \"Cid\"", "label \"Score: 300\"" })
			Assert.Contains(part, screen);
		game.Calm(10);
		// After ten calm seconds, that value of the fuel bar has dropped to 11.
		Assert.Contains("texture \"TextureFuelGreen\" (48, 113, 11", game.Show());
	}

	[Fact]
	public void PickupsRefuelReloadAndAddSavedCoins() {
		using Game game = new Game();
		game.Run(Game.Playing);
		string output = "";
		foreach (string pick in new[] { "GerrycanPick", "MissilePick", "Coin" }) {
			GameObject found = null;
			// Searches for up to 300 steps of 0.1 seconds for each pickup clone right of viewport
			// x 0.3, then moves it onto the player.
			for (int i = 0; i < 300 && found == null; i++) {
				output += game.Calm(0.1f);
				found = Engine.Live().FirstOrDefault(g => g.name == pick + "(Clone)" && Game.Viewport(g).x > 0.3f);
			}
			found.transform.position = Game.Player.transform.position;
			output += game.Run("wait 0.1");
		}
		Assert.Contains("app event: Event 1 Type=Fuel-Pick", output);
		Assert.Contains("app event: Event 1 Type=Missile-Pick", output);
		Assert.Contains("app event: Event 1 Type=Coin-Collect", output);
		// The coins saved in prefs match the controller's count.
		Assert.Contains("Coins=" + Game.Controller.Coins(), game.Run("prefs"));
		Assert.True(Game.Controller.Coins() >= 1);
	}

	[Fact]
	public void FuelRunsLowWithAWarningThenOutEndsTheGame() {
		using Game game = new Game();
		game.Run(Game.Playing);
		// Descends for 1.4 seconds so the player flies at viewport y between 0.15 and 0.45.
		game.Run("drag " + Pad + " 178 642 1.4");
		game.Calm(2);
		Assert.InRange(Game.Viewport(Game.Player).y, 0.15f, 0.45f);
		string calm = game.Show();
		Assert.Contains("guitexture GerrycanIcon texture RGBA(0.50, 0.50, 0.50, 0.50)", calm);
		// After 28 more seconds fuel is below a quarter, and the icon no longer has the half-grey
		// colour.
		game.Calm(28);
		Assert.True(Game.Controller.FuelPercentage() < 0.25f);
		Assert.DoesNotContain("guitexture GerrycanIcon texture RGBA(0.50, 0.50, 0.50, 0.50)", game.Show());
		game.UntilSummary(15);
		Assert.Contains("label \"Out of fuel!\"", game.Show());
	}

	[Fact]
	public void DroppingOrFlyingIntoAMountainCrashes() {
		using Game game = new Game();
		game.Run(Game.Playing);
		// Holding the descent for two seconds flies into the ground.
		game.Run("drag " + Pad + " 178 642 2");
		game.UntilSummary();
		Assert.Contains("label \"Crashed!\"", game.Show());
		game.Start();
		game.Run(Game.Playing);
		GameObject mountain = (GameObject)Object.Instantiate(Scenes.Prefabs.MountainLandPrefab);
		// A mountain scaled three times, half a unit below the player, crashes it within one
		// frame.
		mountain.transform.position = Game.Player.transform.position - new Vector3(0, 0.5f, 0);
		mountain.transform.localScale = new Vector3(3, 3, 3);
		string output = game.Run("wait 0.1");
		Assert.Contains("app event: Event 1 Type=Mountain-Crash", output);
		game.UntilSummary();
		Assert.Contains("label \"Crashed!\"", game.Show());
	}

	[Fact]
	public void PauseStopsTheWorldAndOffersResumeMenuAndCalibration() {
		using Game game = new Game("{\"Ctrls\":1}");
		game.Run(Game.Playing);
		game.Run("key Escape");
		string screen = game.Show();
		Assert.Contains("button \"TextureResume\"", screen);
		Assert.Contains("button \"TextureMenu\"", screen);
		Assert.Contains("button \"TextureCalibrate\"", screen);
		game.Run("tilt 0 0.3 0");
		// While paused, tilting does not turn the world at all.
		Assert.Equal(0, game.Turn(1));
		Assert.DoesNotContain("texture \"TextureCalibrate\" (550, 270", game.Show());
		// After calibrating, the calibrate texture is drawn at (550, 270.
		game.Run("click TextureCalibrate 2", "wait 0.1");
		Assert.Contains("texture \"TextureCalibrate\" (550, 270", game.Show());
		game.Run("click TextureResume");
		// After resuming, the world turns again and the state is PLAYING.
		Assert.True(game.Turn(0.5f) > 0);
		Assert.Equal(GameController.GAME_STATE_PLAYING, Game.Controller.GetGameState());
		game.Run("key Escape", "click TextureMenu");
		Assert.Equal("SceneMainMenu", game.Scene);
	}

	[Fact]
	public void GameOverSummarySharesAndSavesTheBest() {
		using Game game = new Game("{\"FB1stLogin\":0}", FacebookTests.Store);
		game.Run(Game.Playing);
		// Scores 5 for a local kill before the crash, giving the summary one killed citizen and
		// Best=5.
		Game.Controller.EventOccured(GameController.EVENT_LOCAL_KILLED);
		string output = game.Run("drag " + Pad + " 178 642 2") + game.UntilSummary();
		string screen = game.Show();
		foreach (string part in new[] { "label \"Crashed!\"", "label \"Killed 1 citizen from\"", "label \"Rescued 0 foreigners from\"",
				"texture \"" + PlayMenuController.Texture2DCountryLocal.name + "\"", "texture \"" + PlayMenuController.Texture2DCountry[5].name + "\"" })
			Assert.Contains(part, screen);
		Assert.Contains("app event: Score 1 Score=5", output);
		Assert.Contains("Best=5", game.Run("prefs"));
		game.Run("wait 1");
		GuiItem shot = GUI.LastFrame.First(i => i.Kind == "button" && i.Text == "");
		// The screenshot button has empty text; tapping 10 points inside its corner shares the
		// saved image.
		output = game.Run("tap " + (shot.Rect.x + 10) + " " + (shot.Rect.y + 10), "wait 0.1");
		// Exactly one PNG must have been written to the data folder.
		string path = Path.Combine(game.Data, Directory.GetFiles(game.Data, "*.png").Select(Path.GetFileName).Single());
		Assert.Contains("Share: " + path, output);
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(path).Take(4));
		output = game.Run("click TextureFBShare");
		Assert.Contains("box \"Congratulations! You have just won 300 coins.\"", game.Show());
		game.Run("click Ok");
		Assert.Contains("Facebook post: \"I've just scored 5 in", output);
		Assert.Contains("caption=\"I've killed 1 citizen and saved 0 tourists!\"", output);
		game.Run("key Escape");
		Assert.Equal("SceneMainMenu", game.Scene);
		Assert.Contains("label \"Best: 120\"", game.Show());
	}

	[Fact]
	public void EscapeStartsPausesResumesAndLeavesTheGame() {
		using Game game = new Game();
		game.Run(Game.ToScene01);
		// From the scene before play, Escape starts the game, then pauses it, then resumes it.
		foreach (int state in new[] { GameController.GAME_STATE_PLAYING, GameController.GAME_STATE_PAUSED, GameController.GAME_STATE_PLAYING }) {
			game.Run("key Escape");
			Assert.Equal(state, Game.Controller.GetGameState());
		}
		// Resuming leaves the time scale at 1.
		Assert.Equal(1, Time.timeScale);
		// Once the game is over, Escape leaves for the main menu.
		Game.Controller.GameOver(GameController.EVENT_OUT_OF_FUEL);
		game.Run("key Escape");
		Assert.Equal("SceneMainMenu", game.Scene);
	}

	[Fact]
	public void FuelPercentageIsZeroOnceTheTankIsEmpty() {
		using Game game = new Game();
		game.Run(Game.Playing);
		PlayerController player = PlayerController.GetInstance();
		var fuelTime = typeof(PlayerController).GetField("fuelTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		// Ten seconds of fuel time reads as 0.25, while zero and negative times both read as 0.
		fuelTime.SetValue(player, 10f);
		Assert.Equal(0.25f, player.GetFuelPercentage());
		fuelTime.SetValue(player, 0f);
		Assert.Equal(0, player.GetFuelPercentage());
		fuelTime.SetValue(player, -3f);
		Assert.Equal(0, player.GetFuelPercentage());
		// Refuelling brings the percentage back to 1.
		player.Fuel();
		Assert.Equal(1, player.GetFuelPercentage());
	}

	[Fact]
	public void EventsCountOnlyWhilePlayingAndFillTheLevelBar() {
		using Game game = new Game();
		game.Run(Game.ToScene01);
		// Before play starts, events are ignored, leaving coins and score at 0.
		Game.Controller.EventOccured(GameController.EVENT_COIN_COLLECT);
		Game.Controller.EventOccured(GameController.EVENT_LOCAL_KILLED);
		Assert.Equal(0, Game.Controller.Coins());
		Assert.Equal(0, Game.Controller.Score());
		game.Run("key Space");
		Game.Controller.EventOccured(GameController.EVENT_COIN_COLLECT);
		Game.Controller.EventOccured(GameController.EVENT_LOCAL_KILLED);
		Assert.Equal(1, Game.Controller.Coins());
		Assert.Contains("Coins=1", game.Run("prefs"));
		Assert.Equal(5, Game.Controller.Score());
		// A local kill's 5 points fill 5/30 of the level bar.
		Assert.Equal(5f / 30, Game.Controller.CurrentLevelPercentage(), 4);
		// Killing a foreigner adds 1, taking the score from 5 to 6.
		Game.Controller.EventOccured(GameController.EVENT_FOREIGNER_KILLED);
		Assert.Equal(6, Game.Controller.Score());
	}

	[Fact]
	public void GameOverNamesItsReason() {
		using Game game = new Game();
		game.Run(Game.Playing);
		// Reasons 10 to 13 each have their own label, and reason 0 shows the generic "Game Over!".
		foreach (var (reason, text) in new[] { (10, "Crashed!"), (11, "Rope cut!"), (12, "Out of fuel!"), (13, "Blown Up!"), (0, "Game Over!") }) {
			Game.Controller.GameOver(reason);
			game.Run("wait 0.05");
			Assert.Contains("label \"" + text + "\"", game.Show());
		}
	}
}
