/*
 * Drives the game through the Game fixture's typed commands to check combat and rescue: humans
 * passing the helicopter, missiles with their targeting and blast, ramming, bazooka fire, the
 * rope's length, rescues and snagging, and scoring that raises level, speed and mountains. Each
 * test builds a fresh Game from optional prefs and Facebook JSON and runs a command sequence to
 * reach play. It then places humans at angles with Game.Spawn and advances time with Run("wait
 * ...") or Calm, which removes bazooka men between quarter-second steps so they cannot end the
 * round early. Assertions read captured console output, the drawn screen from Show, and controller
 * state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests {
	/// <summary>
	/// Tap command used to launch a missile; the tests check the missile count or a new missile
	/// clone after each use.
	/// </summary>
	const string Fire = "tap 1077 642";
	/// <summary>
	/// Used as both the start and end of a drag, so the finger stays on one point for the drag's
	/// given seconds.
	/// </summary>
	const string Rope = "1202 642";

	[Fact]
	public void HumansAppearMarkedFacingTheHelicopterAndLeaveOncePast() {
		using Game game = new Game();
		game.Run(Game.ToScene01);
		// Play has not started, but waiting lets the turning world bring humans onto the screen.
		game.Run("wait 18");
		// Viewport x below 1 keeps humans left of the right screen edge, including any already
		// past the left edge.
		GameObject[] humans = Engine.Live().Where(g => g.tag == "Human" && Game.Viewport(g).x < 1).ToArray();
		Assert.NotEmpty(humans);
		foreach (GameObject human in humans) {
			Texture flag = human.transform.Find("Flag").renderer.material.mainTexture;
			// The flag depends on the human's name: the local country texture, any texture from
			// the country list for foreigners, and the adversary texture for every other kind.
			if (human.name == GameController.HUMAN_LOCAL) Assert.Same(PlayMenuController.Texture2DCountryLocal, flag);
			else if (human.name == GameController.HUMAN_FOREIGNER) Assert.Contains(flag, PlayMenuController.Texture2DCountry);
			else Assert.Equal("Texture2DAdvers", flag.name);
			Assert.Contains(human.transform.Find("ClothTop").renderer.material.color, Scenes.Prefabs.ClothTopColors);
			// Expected yaw is 270 when the player is right of or level with the human and 90
			// otherwise; for example, player x 2 and human x -1 gives 270, and the check allows 10
			// degrees either way.
			float facing = Game.Player.transform.position.x >= human.transform.position.x ? 270 : 90;
			Assert.InRange(human.transform.rotation.eulerAngles.y, facing - 10, facing + 10);
		}
		Assert.Matches("texture \"Texture(Skull|Lifesaver)\"", game.Show());
		game.Run("wait 30");
		// A destroyed object tests false, so each human has either been removed or moved past the
		// left edge.
		Assert.All(humans, h => Assert.True(!h || Game.Viewport(h).x < 0));
	}

	[Fact]
	public void MissileFlysAtAHumanAheadAndItsBlastKillsAndScores() {
		using Game game = new Game("{\"Missile\":2}");
		game.Run(Game.Playing);
		GameObject local = Game.Spawn(GameController.HUMAN_LOCAL, 80);
		// Lets the spawned human settle before the missile picks a target.
		game.Calm(1);
		string output = game.Run(Fire);
		Assert.Equal(1, Game.Controller.Missiles());
		Assert.NotNull(GameObject.Find("MissileR(Clone)"));
		// Six calm seconds give the missile time to reach the human and explode; killing a local
		// scores 5.
		output += game.Calm(6);
		Assert.Contains("app event: Event 1 Type=Local-Killed", output);
		Assert.Equal(5, Game.Controller.Score());
		Assert.False(local);
		game.Run(Fire);
		// The second missile appears as the L clone, where the first was the R clone.
		Assert.NotNull(GameObject.Find("MissileL(Clone)"));
		game.Calm(3);
		game.Run(Fire);
		Assert.Equal(0, Game.Controller.Missiles());
		Assert.Null(GameObject.Find("MissileR(Clone)"));
	}

	[Fact]
	public void RammingAHumanKillsIt() {
		using Game game = new Game();
		game.Run(Game.Playing);
		GameObject advers = Game.Spawn(GameController.HUMAN_ADVERS, 80);
		game.Run("wait 0.1");
		// Moving the human onto the player makes them collide on the next frame; killing an
		// adversary scores 10.
		advers.transform.position = Game.Player.transform.position;
		string output = game.Run("wait 0.1");
		Assert.Contains("app event: Event 1 Type=Advers-Killed", output);
		Assert.Equal(10, Game.Controller.Score());
	}

	[Fact]
	public void BazookaManFiresOnceAndItsShotBlowsTheHelicopterUp() {
		using Game game = new Game();
		game.Run(Game.Playing);
		Game.Spawn(GameController.HUMAN_ADVERS, 60);
		// Runs up to 100 steps of 0.1 seconds, stopping early once the summary is drawn.
		string output = game.UntilSummary(10);
		// Exactly one Blown-Up line shows that the bazooka man fired a single shot.
		Assert.Single(output.Split('\n'), l => l.Contains("Blown-Up"));
		Assert.Contains("label \"Blown Up!\"", game.Show());
	}

	[Fact]
	public void RopeUnfoldsToItsUpgradedLengthFoldsBackAndRescues() {
		using Game game = new Game("{\"Rope\":3}");
		game.Run(Game.Playing);
		game.Run("drag " + Rope + " " + Rope + " 4");
		Assert.Contains("line Rope 14 points", game.Show());
		Assert.Equal(0.17f, RopeController.FoldUnfoldDeltaTime, 4);
		// After the drag ends the rope folds, so within one second it is already shorter than 14
		// points.
		game.Calm(1);
		Assert.DoesNotContain("line Rope 14 points", game.Show());
		game.Calm(2);
		Assert.Contains("line Rope 4 points", game.Show());
		string output = "";
		// Scores are cumulative: saving the foreigner gives 10, and saving the local then brings
		// the total to 12.
		foreach (var (kind, score) in new[] { (GameController.HUMAN_FOREIGNER, 10), (GameController.HUMAN_LOCAL, 12) }) {
			// Unfolds the rope briefly so Capsule_Last is below the helicopter before the human is
			// placed on it.
			game.Run("drag " + Rope + " " + Rope + " 0.5");
			GameObject human = Game.Spawn(kind, 80);
			human.transform.position = GameObject.Find("Capsule_Last").transform.position;
			output += game.Run("wait 0.1");
			Assert.True(human.GetComponent<HumanController>().IsHanging());
			// Three seconds let the rope fold back and carry the hanging human in, which removes
			// it.
			output += game.Calm(3);
			Assert.False(human);
			Assert.Equal(score, Game.Controller.Score());
		}
		Assert.Contains("Foreigner-Saved", output);
		Assert.Contains("Local-Saved", output);
		// After one foreigner and one local are saved, AccSavings is 1, matching the summary's one
		// rescued foreigner.
		Assert.Equal(1, Game.Controller.AccSavings());
		game.Run("drag " + Rope + " " + Rope + " 0.5");
		// An adversary hanging on the rope ends the round with the helicopter blown up.
		Game.Spawn(GameController.HUMAN_ADVERS, 80).transform.position = GameObject.Find("Capsule_Last").transform.position;
		game.UntilSummary();
		Assert.Contains("label \"Blown Up!\"", game.Show());
		Assert.Contains("label \"Rescued 1 foreigner from\"", game.Show());
	}

	[Fact]
	public void RopeSnaggedOnAMountainIsCut() {
		using Game game = new Game();
		game.Run(Game.Playing);
		game.Run("drag " + Rope + " " + Rope + " 1");
		GameObject last = GameObject.Find("Capsule_Last");
		GameObject mountain = (GameObject)Object.Instantiate(Scenes.Prefabs.MountainLandPrefab);
		// A mountain half a unit above the rope's end snags it within one 0.1-second frame.
		mountain.transform.position = last.transform.position + new Vector3(0, 0.5f, 0);
		string output = game.Run("wait 0.1");
		Assert.Contains("app event: Event 1 Type=Rope-Cut", output);
		game.UntilSummary();
		Assert.Contains("label \"Rope cut!\"", game.Show());
	}

	[Fact]
	public void ScoresRaiseTheLevelSpeedAndMountainsWithACoinPrize() {
		using Game game = new Game("{\"Best\":6,\"FB1stLogin\":1}", "{\"appId\":\"500\",\"user\":{\"id\":\"1000\",\"name\":\"Me\"}," +
			"\"scores\":[{\"id\":\"1003\",\"name\":\"Cid\",\"score\":300},{\"id\":\"1002\",\"name\":\"Bob\",\"score\":20},{\"id\":\"1000\",\"name\":\"Me\",\"score\":5}]}");
		// Opening the leaderboard and returning loads the Facebook scores before play.
		game.Run("wait 2.5", "click TextureLeaderboard", "click TextureMenu");
		// Skips the first "wait 2.5", since the splash has already passed.
		game.Run(Game.Playing.Skip(1).ToArray());
		// With best 6, Bob at 20 is the nearest entry above; once the score reaches 30, Cid at 300
		// is next.
		Assert.Equal("Bob", Game.Controller.GetNextFriendToBeat().Name);
		Game.Controller.EventOccured(GameController.EVENT_ADVERS_KILLED);
		Assert.Contains("label \"+10\"", game.Run("wait 0.05") + game.Show());
		Assert.Contains("Best=10", game.Run("prefs"));
		// The world's turn in one second at level 1, for comparison after the level-up.
		float slow = game.Turn(1);
		// Two more adversary kills take the score from 10 to 30, which completes level 1.
		string output = game.Capture(() => {
			Game.Controller.EventOccured(GameController.EVENT_ADVERS_KILLED);
			Game.Controller.EventOccured(GameController.EVENT_ADVERS_KILLED);
		});
		Assert.Contains("app event: Level 1 Level=1", output);
		game.Run("wait 0.05");
		Assert.Contains("label \"Level 2\"", game.Show());
		Assert.Equal(2, Game.Controller.CurrentLevel());
		Assert.Equal(4, Game.Controller.killLevelStep);
		Assert.Equal(2, Game.Controller.saveLevelStep);
		Assert.Equal("Cid", Game.Controller.GetNextFriendToBeat().Name);
		game.Calm(2);
		Assert.Contains("label \"+ 10 Coins\"", game.Show());
		game.Calm(6);
		Assert.Contains("Coins=10", game.Run("prefs"));
		Assert.True(game.Turn(1) > slow + 1);
		Mesh newest = Engine.Live().Last(g => g.tag == "Mountain").GetComponent<MeshFilter>().mesh;
		// The newest mountain after the level-up has a vertex higher than 0.36 in z.
		Assert.True(newest.vertices.Max(v => v.z) > 0.36f);
	}

	/// <summary>
	/// Reads MissileController's private target field by reflection; it is null when the missile
	/// has no target.
	/// </summary>
	static GameObject TargetOf(GameObject missile) {
		return (GameObject)typeof(MissileController).GetField("target", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.GetValue(missile.GetComponent<MissileController>());
	}

	[Fact]
	public void MissileAimsAtTheNearestHumanAheadOnScreenThatIsNotHanging() {
		using Game game = new Game("{\"Missile\":3}");
		game.Run(Game.Playing);
		// Humans at 115 and 30 degrees are never chosen, even after the other candidates are gone.
		Game.Spawn(GameController.HUMAN_LOCAL, 115);
		Game.Spawn(GameController.HUMAN_LOCAL, 30);
		GameObject far = Game.Spawn(GameController.HUMAN_LOCAL, 70), near = Game.Spawn(GameController.HUMAN_LOCAL, 85);
		game.Run("wait 0.1", Fire);
		Assert.Same(near, TargetOf(GameObject.Find("MissileR(Clone)")));
		Object.Destroy(GameObject.Find("MissileR(Clone)"));
		// Hangs the nearer human on the rope so the next missile has to skip it.
		game.Run("drag " + Rope + " " + Rope + " 0.5");
		near.transform.position = GameObject.Find("Capsule_Last").transform.position;
		game.Run("wait 0.1", Fire);
		Assert.True(near.GetComponent<HumanController>().IsHanging());
		Assert.Same(far, TargetOf(GameObject.Find("MissileL(Clone)")));
		Object.Destroy(GameObject.Find("MissileL(Clone)"));
		Object.Destroy(far);
		game.Run("wait 0.1", Fire);
		// With the only remaining humans at 115 and 30 degrees, the missile has no target.
		Assert.Null(TargetOf(GameObject.Find("MissileR(Clone)")));
	}

	[Fact]
	public void BlastKillsOnlyTheNearestHuman() {
		using Game game = new Game();
		game.Run(Game.Playing);
		GameObject foreigner = Game.Spawn(GameController.HUMAN_FOREIGNER, 85), local = Game.Spawn(GameController.HUMAN_LOCAL, 85);
		game.Run("wait 0.5", Fire);
		GameObject missile = GameObject.Find("MissileR(Clone)");
		// The missile sits one unit above the local, and the foreigner stands two units to the
		// side.
		missile.transform.position = local.transform.position + new Vector3(0, 1, 0);
		foreigner.transform.position = local.transform.position + new Vector3(2, 0, 0);
		// Starts the explode coroutine directly, with the console captured, rather than waiting
		// for the missile to hit.
		string output = game.Capture(() => missile.GetComponent<MissileController>().StartCoroutine(missile.GetComponent<MissileController>().explode()));
		Assert.Contains("Local-Killed", output);
		Assert.DoesNotContain("Foreigner-Killed", output);
		game.Run("wait 4");
		Assert.False(local);
		Assert.True(foreigner);
	}
}
