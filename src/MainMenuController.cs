using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook;

public class MainMenuController : MonoBehaviour {

	public static bool IsLoadAd = false;

	public Texture TextureHomeScreenScene;
	public Texture TextureGameLogo;
	public Texture TextureBlackTile;
	public Texture TexturePlayButton;
	public Texture TextureRateButton;
	public Texture TextureAbout;
	public Texture TextureFBLike;
	public Texture TextureGPIcon;
	public Texture TextureFBLogin;
	public Texture TextureLeaderboard;

	public GUIStyle Style;

	public Camera MainCamera;
	public GUIText GUITextMaxScore;

	private int highScore;

	private MessageBox msgFbGiftWonMsg;

	private static List<GUIContent> aboutList;
	private ComboBox cbAbout;
	
	void Awake () {
		FacebookController.GetInstance().Init();

		SceneNavigator.Init();

		AdMob.SetInterstitialAdListener(null);
	}

	// Use this for initialization
	void Start () {
		AdMob.HideBanner();

		msgFbGiftWonMsg = new MessageBox(FacebookController.FbGiftWonMsg);
		msgFbGiftWonMsg.flag = false;
		
		highScore = Prefs.LoadBestScore();

		if(aboutList == null) {
			aboutList = new List<GUIContent>(3);
			aboutList.Add(new GUIContent("Air Force 306", TextureFBLike));
			aboutList.Add(new GUIContent("tellemex", TextureFBLike));
			aboutList.Add(new GUIContent("More Games", TextureGPIcon));
		}
		cbAbout = new ComboBox();

		#if UNITY_ANDROID
		AdMob.ShowPlusOneButton();
		#endif

		FacebookController.GetInstance().LogEventInstallUpdate();

		if(IsLoadAd || Prefs.IsShowAd()) {
			Prefs.SetShowAd(false);
			IsLoadAd = false;
			
			if(UnityEngine.Random.Range(0.0f, 1.0f) >= 0.25f) {
				StartCoroutine(AdMob.ShowInterstitialAdE());
			}
		}
	}

	void OnDestroy() {
		AdMob.ShowBanner();
		AdMob.HidePlusOneButton();
	}
	
	// Update is called once per frame
	void Update () {
		SceneNavigator.HandleEscape();
	}

	void OnGUI() {		
		//FOR THE BACKGROUND
		
		float width = Screen.width;
		float height = Screen.height;
		float halfWidth = width/2;
		float halfHeight = height/2;

		//DRAW BACKGROUND
		GUI.DrawTexture(new Rect(0, -halfWidth + halfHeight, width, width), TextureHomeScreenScene);
		
		//FOR THE GAME LOGO
		
		float gameLogoSize = 0.5f*width;
		float gameLogoHalfSize = gameLogoSize/2;

		//DRAW GAME LOGO
		GUI.DrawTexture(new Rect(halfWidth - gameLogoHalfSize, 0.1f*height, gameLogoSize, gameLogoSize), TextureGameLogo);
		
		//FOR BEST SCORES
		string bestText = "Best: " + highScore;
		
		//DRAW BEST SCORES
		GUI.Label(new Rect(0, 0.1f*height, 155, 46), bestText, Style);
		
		//FOR PLAY BUTTON
		
		float playWidth = 0.25f*width;
		float playHeight = 0.1f*height;
		float halfPlayHeight = playHeight/2;
		
		//DRAW PLAY BUTTON
		if(GUI.Button(new Rect(0.05f*width, 0.75f*height - halfPlayHeight, playWidth, playHeight), TexturePlayButton)) {
			SceneNavigator.GoTo(SceneNavigator.SCENE_COUNTRIES);
		}
		
		//DRAW RATE BUTTON
		if(GUI.Button(new Rect(0.05f*width, 0.75f*height + halfPlayHeight + 5, playWidth, playHeight), TextureRateButton)) {
			try {
			    Application.OpenURL("market://details?id=com.tellemex.airforce306");
			} catch(Exception) {
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.tellemex.airforce306");
			}
		}

		float aboutSize = Screen.height * 0.2f;
		float aboutWidth = aboutSize;
		float aboutHeight = aboutSize;
		
		//DRAW ABOUT
		if(GUI.Button(new Rect(width - aboutWidth - 5, height - aboutHeight - 5, aboutWidth, aboutHeight), TextureAbout)) {
			cbAbout.Show(selectionDelegate);
		}

		cbAbout.View(new Rect(Screen.width*0.5f, Screen.height*0.7f - aboutHeight - 5, Screen.width*0.5f, Screen.height*0.1f),
		             new Rect(Screen.width*0.5f, Screen.height*0.7f - aboutHeight - 5, Screen.width*0.5f, Screen.height*0.3f),
		             aboutList,
		             false);
		
		//DRAW Leaderboard
		if(GUI.Button(new Rect(width - 2*(aboutSize + 5), height - aboutHeight - 5, aboutWidth, aboutHeight), TextureLeaderboard)) {
			if(!FacebookController.GetInstance().IsLoggedIn()) {
				FacebookController.GetInstance().Login(LoginCallback);
			} else {
				SceneNavigator.GoTo(SceneNavigator.SCENE_RANKING);
			}
		}

		if(msgFbGiftWonMsg.flag) {
			msgFbGiftWonMsg.flag = !msgFbGiftWonMsg.Show();
			if(!msgFbGiftWonMsg.flag) {
				SceneNavigator.GoTo(SceneNavigator.SCENE_RANKING);
			}
		}
	}

	private void LoginCallback(FBResult result) {
		if(FacebookController.GetInstance().IsLoggedIn()) {
			if(Prefs.IsFirstFBLogin()) {
				msgFbGiftWonMsg.flag = true;
			} else {
				SceneNavigator.GoTo(SceneNavigator.SCENE_RANKING);
			}
		}
	}

	private void selectionDelegate(int selectionIndex) {
		switch(selectionIndex) {
		case 0:
			try {
				//OPEN AIRFORCE306 FACEBOOK PAGE
				Application.OpenURL("fb://profile/100000000000002");
			} catch(Exception) {
				Application.OpenURL("https://www.facebook.com/AirForce306");
			}
			break;
		case 1:
			try {
				//OPEN DEVELOPER FACEBOOK PAGE
				Application.OpenURL("fb://profile/100000000000001");
			} catch(Exception) {
				Application.OpenURL("https://www.facebook.com/pages/Tellemex/100000000000001");
			}
			break;
		case 2:
			try {
				//OPEN GOOGLE PLAY SEARCH PAGE
				Application.OpenURL("market://search?q=pub:tellemex");
			} catch(Exception) {
				Application.OpenURL("https://play.google.com/store/apps/developer?id=tellemex");
			}
			break;
		}
	}
}
