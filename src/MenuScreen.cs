/*
 * Static drawing helpers shared by the menu screens: a background, a title strip over the top 20%
 * of the screen, navigation buttons in the bottom 15%, and a coin bar whose button opens a list of
 * ways to earn coins. All state is static, so the message box, combo box and animation values
 * carry over between calls and screens. Coins must be called from OnGUI every frame. Each call
 * rebuilds the list of offers, stores the calling MonoBehaviour and draws the shared message box,
 * which the reward callbacks fill in and raise.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using Facebook;

public class MenuScreen {

	/// <summary>
	/// Screen-height fractions for the title strip and the bottom button strip; GetClientArea is
	/// the space left between them.
	/// </summary>
	private static float titleHFraction = 0.2f;
	private static float btnHFraction = 0.15f;

	private static Color textColor = Color.white;
	private static Color destColor = Color.yellow;

	/// <summary>
	/// Animation state for the coin bar, stepped by HUDController.PingPong on each Coins call.
	/// </summary>
	private static bool isPingColor = true;
	private static float deltaY = 0;
	private static float deltaYD = 30;
	private static bool isPingDeltaY = true;

	/// <summary>
	/// Set by Coins so the static selection handler can start the ad coroutine.
	/// </summary>
	private static MonoBehaviour Context;

	private static MessageBox messageBox = null;
	private static ComboBox comboBox = null;
	private static List<GUIContent> comboBoxList = null;
	private static GUIContent guiContentWatchImpactVideo = null;
	private static GUIContent guiContentShowAd = null;
	private static GUIContent guiContentFBLogin = null;
	private static GUIContent guiContentFBInvite = null;

	public static void DrawBG(Texture TextureBG, Texture TextureBlackTile) {
		// Draws a square as wide as the screen, centred vertically: at 1280x720 it starts at y =
		// -280 and runs 1280 tall, cropping top and bottom. The black tile then covers the whole
		// screen.
		GUI.DrawTexture(new Rect(0, -Screen.width*0.5f + Screen.height*0.5f, Screen.width, Screen.width), TextureBG);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), TextureBlackTile);
	}

	public static float DrawTitle(string title, Texture TextureIcon, Texture TextureBlackTile) {

		float titleHeight = Screen.height * titleHFraction;

		// The shared skin's font size and alignment are saved and restored so the title settings
		// do not leak into later labels.
		int fontSize = GUI.skin.label.fontSize;
		TextAnchor ta = GUI.skin.label.alignment;
		GUI.skin.label.fontSize = (int)(titleHeight * 0.5);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, titleHeight), TextureBlackTile);
		GUI.DrawTexture(new Rect(5, 5, titleHeight - 10, titleHeight - 10), TextureIcon);
		GUI.Label(new Rect(titleHeight + 5, 5, Screen.width - titleHeight, titleHeight - 10), title);
		GUI.skin.label.fontSize = fontSize;
		GUI.skin.label.alignment = ta;

		// Returned so callers can lay out content below the strip.
		return titleHeight;
	}

	public static Rect GetClientArea() {
		// At 1000 pixels high this gives y = 200 and a height of 650.
		return new Rect(0, Screen.height * titleHFraction, Screen.width, Screen.height * (1 - titleHFraction - btnHFraction));
	}

	public static int NavigationButtons(Texture TextureNext, Texture TexturePrevious) {
		// Returns 1 for the rightmost Next button, -1 for Previous to its left, and 0 when neither
		// was clicked this pass.
		float btnHeight = Screen.height * btnHFraction - 10;
		float btnWidth = Screen.width * btnHFraction;
		if(GUI.Button(new Rect(Screen.width - 5 - btnWidth, Screen.height - 5 - btnHeight, btnWidth, btnHeight), TextureNext)) {
			return 1;
		} else if(GUI.Button(new Rect(Screen.width - 10 - 2*btnWidth, Screen.height - 5 - btnHeight, btnWidth, btnHeight), TexturePrevious)) {
			return -1;
		}
		return 0;
	}

	public static void Coins(Texture TextureCoin, MonoBehaviour Context) {
		MenuScreen.Context = Context;

		if(messageBox == null) {
			messageBox = new MessageBox();
		}
		
		if(comboBox == null) {
			comboBox = new ComboBox();
		}
		
		if(comboBoxList == null) {
			comboBoxList = new List<GUIContent>();
			guiContentWatchImpactVideo = new GUIContent("Watch a video", TextureCoin);
			guiContentShowAd = new GUIContent("Show Ad", TextureCoin);
			guiContentFBLogin = new GUIContent("Login to Facebook", TextureCoin);
			guiContentFBInvite = new GUIContent("Invite Facebook friend", TextureCoin);
		}

		// Rebuilt on every call because the offers depend on ad readiness and login state; the
		// invite entry always comes last.
		comboBoxList.Clear();
		if(ApplifierImpactMobile.canShowCampaigns() && ApplifierImpactMobile.canShowImpact()) {
			comboBoxList.Add(guiContentWatchImpactVideo);
		}
		if(AdMob.IsInterstitialAdReady()) {
			comboBoxList.Add(guiContentShowAd);
		}
		if(!FacebookController.GetInstance().IsLoggedIn() && Prefs.IsFirstFBLogin()) {
			comboBoxList.Add(guiContentFBLogin);
		}
		comboBoxList.Add(guiContentFBInvite);

		//backup gui skins
		GUIStyle gsButton = new GUIStyle(GUI.skin.button);
		// The copies let the end of this method undo the label alignment, size and colour changes
		// made below.
		GUIStyle gsLabel = new GUIStyle(GUI.skin.label);
		
		int coins = Prefs.LoadCoins();
		
		float coinHeight = Screen.height * btnHFraction - 10;
		float coinWidth = Screen.width * btnHFraction;

		// The bar fills the width left of two button slots, matching where NavigationButtons
		// places its buttons.
		float boxWidth = Screen.width - 2*coinWidth - 20;
		
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.fontStyle = FontStyle.Normal;
		GUI.skin.label.fontSize = (int)(coinHeight * 0.6);
		
		float boxY = Screen.height - 5 - coinHeight;
		// Clicking this empty-labelled button opens the list; the coin icon and label drawn over
		// it form its face.
		if (GUI.Button(new Rect(5, boxY, boxWidth, coinHeight), string.Empty)) {
			comboBox.Show(moreCoinsSelectionDelegate);
		}

		// Raises the coin icon by deltaY and moves the label colour between white and yellow, at
		// the rates passed.
		HUDController.PingPong(ref deltaY, 0, 30, ref deltaYD, ref isPingDeltaY, 7, 10);
		GUI.DrawTexture(new Rect(5, boxY + 5 - deltaY, coinHeight - 10, coinHeight - 10), TextureCoin);
		HUDController.PingPong(ref textColor, Color.white, Color.yellow, ref destColor, ref isPingColor, 7, 10);
		GUI.skin.label.normal.textColor = textColor;
		GUI.Label(new Rect(coinHeight - 5, boxY, Screen.width - 2*coinWidth - coinHeight - 25, coinHeight), " x " + coins + " (Get More Coins ...)");

		// The list opens upward from the bar, one bar height per entry: three entries span 3 ×
		// coinHeight above boxY.
		float comboBoxHeight = coinHeight * comboBoxList.Count;
		comboBox.View(new Rect(5, boxY - comboBoxHeight, boxWidth, coinHeight), new Rect(5, boxY - comboBoxHeight, boxWidth, comboBoxHeight), comboBoxList, false);
		
		if(messageBox.flag) {
			// Show returns true once Ok has been handled, which clears the flag and stops the box
			// being drawn.
			messageBox.flag = !messageBox.Show();
		}

		//restore gui skins
		GUI.skin.button = gsButton;
		GUI.skin.label = gsLabel;
	}

	private static void moreCoinsSelectionDelegate(int selectionIndex) {
		// Entries are matched by text, not by index, because the entries present change from frame
		// to frame.
		string select = comboBoxList[selectionIndex].text;
		if(select.Equals(guiContentWatchImpactVideo.text)) {
			ApplifierImpactMobile.setCampaignsFetchFailedDelegate(ApplifierImpactCampaignsFetchFailed);
			ApplifierImpactMobile.setVideoCompletedDelegate(ApplifierImpactVideoCompleted);
			
			if(ApplifierImpactMobile.canShowCampaigns() && ApplifierImpactMobile.canShowImpact())
				ApplifierImpactMobile.showImpact("00000-default");
			FacebookController.GetInstance().LogEventGetMoreCoins("Applifier-Watch-Video");
		} else if(select.Equals(guiContentShowAd.text)) {
			AdMob.SetInterstitialAdListener(new InterstitialAdListener());
			Context.StartCoroutine(AdMob.ShowInterstitialAdE());
			FacebookController.GetInstance().LogEventGetMoreCoins("Admob-Show-Ad");
		} else if(select.Equals(guiContentFBLogin.text)) {
			if(!FacebookController.GetInstance().IsLoggedIn()) {
				FacebookController.GetInstance().Login(LoginCallback);
			}
			FacebookController.GetInstance().LogEventGetMoreCoins("Facebook-Login");
		} else if(select.Equals(guiContentFBInvite.text)) {
			SceneNavigator.GoTo(SceneNavigator.SCENE_RANKING);
			FacebookController.GetInstance().LogEventGetMoreCoins("Facebook-Invite");
		}
	}

	private static void ApplifierImpactCampaignsFetchFailed ()
	{
		Debug.Log("IMPACT: CAMPAIGNS FETCH FAILED!");
		
		// A failed fetch still awards 1 coin.
		messageBox.Text = "There is no video to watch currently. Please try again later.\n\nHowever, you have earned 1 coin for the trial.";
		messageBox.flag = true;
		Prefs.SaveCoins(Prefs.LoadCoins() + 1);
		FacebookController.GetInstance().LogEventDebug("Aplfr-Ftch-Fld");
	}
	
	private static void ApplifierImpactVideoCompleted (string rewardItemKey, bool skipped)
	{
		Debug.Log ("IMPACT: VIDEO COMPLETE : " + rewardItemKey + " - " + skipped);
		
		int reward = 0;
		if(!skipped) {
			// The reward is the integer after the first underscore in the key, so a key such as
			// coins_3 gives 3.
			reward = Int32.Parse(rewardItemKey.Split('_')[1]);
			messageBox.Text = "Congratulations! You have just won " + reward + (reward == 1 ? " coin." : " coins.");
			FacebookController.GetInstance().LogEventDebug("Aplfr-Vd-Cmpltd");
		} else {
			// A skipped video awards a flat 5 coins.
			messageBox.Text = "Something went wrong, please try again.\n\nHowever, you have earned 5 coins for the trial.";
			reward = 5;
			FacebookController.GetInstance().LogEventDebug("Aplfr-Vd-Skpd");
		}
		Prefs.SaveCoins(Prefs.LoadCoins() + reward);
		messageBox.flag = true;
	}

	private static void LoginCallback(FBResult result) {
		// Only the first Facebook login raises the gift message; no coins are added here.
		if(FacebookController.GetInstance().IsLoggedIn() && Prefs.IsFirstFBLogin()) {
			messageBox.Text = FacebookController.FbGiftWonMsg;
			messageBox.flag = true;
		}
	}

	/// <summary>
	/// Receives Java callbacks from the native interstitial ad through AndroidJavaProxy, so the
	/// method names must match that Java interface.
	/// </summary>
	private class InterstitialAdListener : AndroidJavaProxy {
		public InterstitialAdListener() : base("com.tellemex.admob.InterstitialAdListener") {}
		
		public void AdOpened() {}
		
		/// <summary>
		/// Closing the ad pays 5 coins and leaving the app through it pays 10; each handler clears
		/// the listener afterwards.
		/// </summary>
		public void AdClosed() {
			int reward = 5;
			MenuScreen.messageBox.Text = "Congratulations! You have just won " + reward + (reward == 1 ? " coin." : " coins.");
			MenuScreen.messageBox.flag = true;
			Prefs.SaveCoins(Prefs.LoadCoins() + reward);
			AdMob.SetInterstitialAdListener(null);
			FacebookController.GetInstance().LogEventDebug("Admb-Ad1-Clsd");
		}
		
		public void AdLeftApplication() {
			int reward = 10;
			MenuScreen.messageBox.Text = "Congratulations! You have just won " + reward + (reward == 1 ? " coin." : " coins.");
			MenuScreen.messageBox.flag = true;
			Prefs.SaveCoins(Prefs.LoadCoins() + reward);
			AdMob.SetInterstitialAdListener(null);
			FacebookController.GetInstance().LogEventDebug("Admb-Ad1-Clkd");
		}
	}
}
