/*
 * Checks the static game rules without the menu screens: SceneNavigator's scene stack, the upgrade
 * getters across saved levels, the Prefs flags, HUDController.PingPong and ComboBox hit testing.
 * Each test except PingPong first creates a Game so the shared state starts fresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTests {
	[Fact]
	public void SceneNavigatorWalksTheMenusAndQuitsWhenItsStackEmpties() {
		using Game game = new Game();
		SceneNavigator.Init();
		Assert.Equal(new[] { "SceneCountries", "SceneUpgrade", "SceneThemes", "Scene01" },
			new[] { SceneNavigator.Next(), SceneNavigator.Next(), SceneNavigator.Next(), SceneNavigator.Next() });
		// The stack runs MainMenu, Countries, Upgrade, Themes, Scene01, then Ranking on top, so
		// the first Previous returns Scene01.
		SceneNavigator.GoTo(SceneNavigator.SCENE_RANKING);
		Assert.Equal("Scene01", SceneNavigator.Previous());
		Assert.Equal("SceneThemes", SceneNavigator.Previous());
		SceneNavigator.Previous();
		SceneNavigator.Previous();
		Assert.Equal("SceneMainMenu", SceneNavigator.Previous());
		Assert.False(Engine.QuitRequested);
		// Popping past MainMenu returns an empty string and requests quit.
		Assert.Equal("", SceneNavigator.Previous());
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void UpgradeGettersFollowTheSavedLevelsAndTreatZeroAsTheFirst() {
		using Game game = new Game();
		for (int level = 0; level <= 11; level++) {
			// Levels 0 and 1 both give k = 0, so zero acts as the first level; for example, level
			// 7 gives k = 6 and fuel 40 + 30 = 70.
			int k = Math.Max(level, 1) - 1;
			if (level <= 7) {
				Prefs.SaveFuelLevel(level);
				Assert.Equal(40f + 5 * k, UpgradeController.GetMaxFuelTime());
			}
			if (level <= 8) {
				Prefs.SaveMissileLevel(level);
				Assert.Equal(k + 1, UpgradeController.GetMaxMissileCount());
			}
			if (level <= 9) {
				Prefs.SaveSteerLevel(level);
				Assert.Equal(2f + 0.5f * k, UpgradeController.GetSteer());
			}
			Prefs.SaveRopeLevel(level);
			Assert.Equal(10 + 2 * k, UpgradeController.GetRopeLength());
			// At rope level 11, speed is 0.21 − 0.20 = 0.01, compared to 4 decimals.
			Assert.Equal(0.21f - 0.02f * k, UpgradeController.GetRopeSpeed(), 4);
		}
		Assert.Equal(70f, UpgradeController.MaxFuelLevel());
	}

	[Fact]
	public void PrefsFirstLoginAndControlFlagsStartSetAndToggle() {
		using Game game = new Game();
		Assert.True(Prefs.IsFirstFBLogin());
		Prefs.SetFirstFBLogin();
		Assert.False(Prefs.IsFirstFBLogin());
		Prefs.UnsetFirstFBLogin();
		Assert.True(Prefs.IsFirstFBLogin());
		Assert.True(Prefs.IsControlOnHUD());
		Prefs.SetIsControlOnHUD(false);
		Assert.False(Prefs.IsControlOnHUD());
		Prefs.SetIsControlOnHUD(true);
		Assert.True(Prefs.IsControlOnHUD());
	}

	[Fact]
	public void PingPongTurnsAtEachEndWithItsOwnSpeed() {
		float value = 0, dest = 0;
		bool isPing = false;
		// The results fit a step of speed × time step: 10 × 0.05 = 0.5 of the way from 0 to 30
		// gives 15.
		HUDController.PingPong(ref value, 0, 30, ref dest, ref isPing, 10, 5, 0.05f);
		Assert.Equal(30, dest);
		Assert.True(isPing);
		Assert.Equal(15, value, 3);
		value = 29.95f;
		// Near the top end, dest flips to 0 and the pong speed of 5 × 0.1 = 0.5 halves 29.95.
		HUDController.PingPong(ref value, 0, 30, ref dest, ref isPing, 10, 5, 0.1f);
		Assert.Equal(0, dest);
		Assert.False(isPing);
		Assert.Equal(29.95f * 0.5f, value, 3);
		Color color = Color.white, colorDest = Color.white;
		HUDController.PingPong(ref color, Color.white, Color.yellow, ref colorDest, ref isPing, 7, 10);
		Assert.Equal(Color.yellow, colorDest);
		Assert.True(isPing);
	}

	/// <summary>
	/// Draws the combo box every GUI pass with a button rect above a list rect holding three rows.
	/// </summary>
	class ListHolder : MonoBehaviour {
		public ComboBox Box = new ComboBox();
		public List<GUIContent> Items = new List<GUIContent> { new GUIContent("A"), new GUIContent("B"), new GUIContent("C") };
		void OnGUI() { Box.View(new Rect(100, 100, 200, 40), new Rect(100, 200, 200, 400), Items, false); }
	}

	[Fact]
	public void ComboBoxReportsTheTappedRowAndClosesOnATapOutside() {
		using Game game = new Game();
		ListHolder holder = new GameObject("List").AddComponent<ListHolder>();
		List<int> chosen = new List<int>();
		game.Run("wait 0.1");
		holder.Box.Show(i => chosen.Add(i));
		game.Run("wait 0.1");
		// Three rows make a list 120 high, which is 40 per row.
		Assert.Contains("window \"\" (100, 200, 200, 120)", game.Show());
		// y 300 is 100 below the list top, which falls in the 280–320 band of row 2, so "C" is
		// chosen.
		game.Run("tap 150 300");
		Assert.Equal(new[] { 2 }, chosen);
		Assert.Equal(2, holder.Box.SelectionIndex);
		Assert.DoesNotContain("window", game.Show());
		holder.Box.Show(i => chosen.Add(i));
		// A tap at y 150 falls above the list and closes it without calling the callback.
		game.Run("wait 0.1", "tap 150 150");
		Assert.DoesNotContain("window", game.Show());
		Assert.Single(chosen);
	}
}
