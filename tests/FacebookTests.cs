/*
 * Checks the Facebook-backed features through the Game fixture: the first-login gift, the
 * leaderboard's order, layout and scrolling, and how it raises the best score, invite rewards, the
 * get-more-coins menu's video and login rewards, the choice of the next friend to beat, and
 * picture URL building. Facebook data is the JSON given as the fixture's second argument, and
 * prefs such as FB1stLogin come from the first. Commands such as invite and video set the outcome
 * that the next click receives. Results are read from the drawn screen, the prefs dump, captured
 * app events and the scene name.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook;
using UnityEngine;
using Xunit;

public class FacebookTests {
	/// <summary>
	/// Four entries out of order, with the user, 1000, at 120; the tests expect them shown as 500,
	/// 300, 120, 50.
	/// </summary>
	public const string Store = "{\"appId\":\"500\",\"user\":{\"id\":\"1000\",\"name\":\"Me\"},\"scores\":[{\"id\":\"1001\",\"name\":\"Ann\",\"score\":500}," +
		"{\"id\":\"1002\",\"name\":\"Bob\",\"score\":50},{\"id\":\"1000\",\"name\":\"Me\",\"score\":120},{\"id\":\"1003\",\"name\":\"Cid\",\"score\":300}]}";

	[Fact]
	public void FirstLoginFromTheMainMenuGivesTheGiftOnceThenOpensTheLeaderboard() {
		using Game game = new Game(null, Store);
		string output = game.Run("wait 2.5", "click TextureLeaderboard");
		Assert.Contains("box \"Congratulations! You have just won 300 coins.\"", game.Show());
		game.Run("click Ok");
		Assert.Equal("SceneRanking", game.Scene);
		Assert.Contains("Coins=300", game.Run("prefs"));
		output += game.Run("click TextureMenu", "click TextureLeaderboard");
		Assert.Equal("SceneRanking", game.Scene);
		// Across both visits, the user event is logged only once.
		Assert.Equal(1, output.Split('\n').Count(l => l.StartsWith("Facebook app event: User 1 ID=1000")));
		// Restarts on the same data folder; the gift is not given again, and coins stay at 300.
		game.Start();
		game.Run("wait 2.5", "click TextureLeaderboard");
		Assert.Equal("SceneRanking", game.Scene);
		Assert.Contains("Coins=300", game.Run("prefs"));
	}

	[Fact]
	public void LeaderboardListsEntriesHighestFirstScrollsAndRaisesTheBest() {
		using Game game = new Game("{\"Best\":100,\"FB1stLogin\":1}", Store);
		game.Run("wait 2.5", "click TextureLeaderboard");
		string screen = game.Show();
		string[] rows = GUI.LastFrame.Where(i => i.Kind == "label" && i.Text.StartsWith("Score: ")).Select(i => i.Text).ToArray();
		Assert.Equal(new[] { "Score: 500", "Score: 300", "Score: 120", "Score: 50" }, rows);
		// The first row's picture starts at y 149.
		Assert.Contains("texture \"Picture_1001\" (5, 149", screen);
		Assert.Contains("label \"Ann\"", screen);
		Assert.Contains("label \" x 0 (Invite a friend to play and win 5 coins!)\"", screen);
		Assert.Contains("Best=120", game.Run("prefs"));
		// Dragging 300 points upward over 0.1 seconds moves the first row from y 149 to 129.
		game.Run("drag 640 400 640 100 0.1");
		Assert.Contains("texture \"Picture_1001\" (5, 129", game.Show());
		// Dragging back down returns the row to 149 and no further.
		game.Run("drag 640 200 640 600 0.1");
		Assert.Contains("texture \"Picture_1001\" (5, 149", game.Show());
		game.Run("key Escape");
		Assert.Equal("SceneMainMenu", game.Scene);
	}

	[Fact]
	public void LeaderboardScrollsToItsLastRowAndBack() {
		// Fifteen friends, 1001 to 1015, with scores 999 down to 985, so F15 sorts last.
		string scores = string.Join(",", Enumerable.Range(1, 15).Select(i => "{\"id\":\"" + (1000 + i) + "\",\"name\":\"F" + i + "\",\"score\":" + (1000 - i) + "}"));
		using Game game = new Game("{\"FB1stLogin\":1}", "{\"appId\":\"500\",\"user\":{\"id\":\"1000\",\"name\":\"Me\"},\"scores\":[" + scores + "]}");
		game.Run("wait 2.5", "click TextureLeaderboard");
		for (int i = 0; i < 8; i++) game.Run("drag 640 500 640 200 0.1");
		game.Show();
		GuiItem last = GUI.LastFrame.Single(i => i.Text == "Picture_1015");
		// After eight upward drags, the last row's bottom edge lies between 144 and 566 rather
		// than scrolling off.
		Assert.InRange(last.Rect.yMax, 144, 566);
		for (int i = 0; i < 8; i++) game.Run("drag 640 200 640 500 0.1");
		Assert.Contains("texture \"Picture_1001\" (5, 149", game.Show());
	}

	[Fact]
	public void InvitesRewardEachNewFriendOnce() {
		using Game game = new Game("{\"FB1stLogin\":1}", Store);
		// Both invited ids are new, so the reward is 10 coins.
		game.Run("wait 2.5", "click TextureLeaderboard", "invite 1001 1002");
		Assert.Contains("app event: Friend Invite 2 Count=2", game.Run("click TextureInvite"));
		Assert.Contains("box \"Congratulations! You have just won 10 coins.\"", game.Show());
		Assert.Contains("Coins=10", game.Run("click Ok", "prefs"));
		// Only 1004 is new here, since 1002 was already rewarded, so this invite pays 5 coins and
		// brings the total to 15.
		game.Run("invite 1002 1004", "click TextureInvite");
		Assert.Contains("box \"Congratulations! You have just won 5 coins.\"", game.Show());
		Assert.Contains("Coins=15", game.Run("click Ok", "prefs"));
		// A cancelled invite logs no invite event, shows no window and leaves the coins unchanged.
		string output = game.Run("invite cancel", "click TextureInvite");
		Assert.DoesNotContain("Friend Invite", output);
		Assert.DoesNotContain("window", game.Show());
		Assert.Contains("Coins=15", game.Run("prefs"));
		game.Run("click TextureMenu");
		Assert.Equal("SceneMainMenu", game.Scene);
	}

	[Fact]
	public void GetMoreCoinsPaysForVideosTheLoginAndOpensTheLeaderboard() {
		using Game game = new Game(null, Store);
		game.Run(Game.ToThemes);
		game.Run("click Get");
		// The watch option is missing until a video outcome has been set with the video command.
		Assert.DoesNotContain("Watch a video", game.Show());
		game.Run("click Get", "video complete coins_20", "click Get");
		Assert.Contains("GetMoreCoins 1 Type=Applifier-Watch-Video", game.Run("click Watch"));
		Assert.Contains("box \"Congratulations! You have just won 20 coins.\"", game.Show());
		// A 1-coin reward uses the singular word coin in the message.
		game.Run("click Ok", "video complete coins_1", "click Get", "click Watch", "wait 0.1");
		Assert.Contains("box \"Congratulations! You have just won 1 coin.\"", game.Show());
		game.Run("click Ok", "video skip coins_20", "click Get", "click Watch", "wait 0.1");
		Assert.Contains("box \"Something went wrong", game.Show());
		game.Run("click Ok", "video fail", "click Get", "click Watch", "wait 0.1");
		Assert.Contains("box \"There is no video to watch currently.", game.Show());
		Assert.Contains("Coins=27", game.Run("click Ok", "prefs"));
		// The login reward of 300 takes the coins from 27 to 327, and afterwards the menu no
		// longer offers login.
		Assert.Contains("GetMoreCoins 1 Type=Facebook-Login", game.Run("click Get", "click Login"));
		Assert.Contains("box \"Congratulations! You have just won 300 coins.\"", game.Run("wait 0.1", "show"));
		Assert.Contains("Coins=327", game.Run("click Ok", "prefs"));
		game.Run("click Get");
		Assert.DoesNotContain("Login to Facebook", game.Show());
		Assert.Contains("GetMoreCoins 1 Type=Facebook-Invite", game.Run("click Invite"));
		Assert.Equal("SceneRanking", game.Scene);
	}

	static FBFriend Friend(string id, int score) { return new FBFriend { Id = id, Name = "N" + id, Score = score }; }

	[Fact]
	public void NextFriendToBeatIsTheNearestEntryAboveTheBest() {
		using Game game = new Game(null, Store);
		game.Run("wait 2.5", "click TextureLeaderboard");
		FacebookController fb = FacebookController.GetInstance();
		// Entries are in descending score order, as on the leaderboard.
		fb.Friends = new List<FBFriend> { Friend("1001", 500), Friend("1003", 300), Friend("1000", 120), Friend("1002", 50) };
		// Gives the lowest entry above the score: 250 returns 1003 at 300, and 301 returns 1001 at
		// 500.
		Assert.Equal("1003", fb.GetNextFriendToBeat(250).Id);
		Assert.Equal("1001", fb.GetNextFriendToBeat(301).Id);
		// With no entry above 501, the user's own entry, 1000, comes back; once index 2, that
		// entry, is removed, the same call returns null.
		Assert.Equal("1000", fb.GetNextFriendToBeat(501).Id);
		fb.Friends.RemoveAt(2);
		Assert.Equal("1002", fb.GetNextFriendToBeat(40).Id);
		Assert.Null(fb.GetNextFriendToBeat(501));
		fb.Friends.Clear();
		// An empty list gives null for any score.
		Assert.Null(fb.GetNextFriendToBeat(0));
	}

	[Fact]
	public void PictureUrlAddsOnlyTheGivenOptions() {
		// With no options, only the path is built; each given option follows "?g&", and a null
		// width is left out.
		Assert.Equal("/42/picture", FacebookController.GetPictureURL("42"));
		Assert.Equal("/42/picture?g&width=64&height=64", FacebookController.GetPictureURL("42", 64, 64));
		Assert.Equal("/42/picture?g&height=8&type=square", FacebookController.GetPictureURL("42", null, 8, "square"));
	}
}
