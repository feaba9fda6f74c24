/*
 * Wraps the Facebook SDK in one lazily created controller that the game uses for sign-in, feed
 * posts, score upload, friend loading, invites and analytics events. Init must run first: most
 * public calls return early or report not logged in until OnInitComplete sets isInited. After any
 * successful login, the one-time coin gift is granted and GetGameFriends starts a chain of
 * callbacks. That chain fills Friends and Me from the app's score list, then loads each picture
 * one request at a time. The isGettingFriends flag is shared by that chain and IsFriendListReady,
 * so the list counts as ready only after the last picture request returns.
 */
using System;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public class FacebookController {

	public const string APP_VERSION = "1.7.1";

	public List<FBFriend> Friends;
	public FBFriend Me;
	
	/// <summary>
	/// The message strings below hard-code 300, so changing FbLoginGift does not change
	/// FbLoginToWinMsg or FbGiftWonMsg.
	/// </summary>
	public static int FbLoginGift = 300, FbInviteGift = 5;
	public static string FbLoginToWinMsg = "Login with Facebook and win a gift of 300 coins. Nothing will be posted without your approval.";
	public static string FbGiftWonMsg = "Congratulations! You have just won 300 coins.";
	/// <summary>
	/// {0} is filled with the total coins granted in inviteFriendsCallback.
	/// </summary>
	public static string FbInviteGiftWonMsg = "Congratulations! You have just won {0} coins.";
	
	/// <summary>
	/// These cache the latest values passed to ShareScore, UploadHightScore and
	/// GetNextFriendToBeat.
	/// </summary>
	private int score = 0, highScore = 0;
	private int killings = 0, savings = 0;
	private bool hasNewHighScore = false;
	
	private bool isInited = false, isGettingFriends = false;
	
	/// <summary>
	/// Friend IDs already rewarded for an invite; they are held only in memory, so the list starts
	/// empty on each run.
	/// </summary>
	private List<string> alreadyInvited = new List<string>();
	
	private static FacebookController instance = null;
	/// <summary>
	/// Created on first call, so all callers share one instance and its friend data.
	/// </summary>
	public static FacebookController GetInstance() {
		if (instance == null)
			instance = new FacebookController();
		return instance;
	}
	
	
	//
	// General
	//
	
	private FacebookController() {}
	
	/// <summary>
	/// isInited is set only in OnInitComplete, so this guard stops re-initialising after the SDK
	/// has reported back.
	/// </summary>
	public void Init() {
		if (isInited)
			return;

		FB.Init(OnInitComplete, OnHideUnity, null);
	}
	
	private void OnInitComplete()
	{
		FbDebug.Log("OnInitComplete");
		isInited = true;
		// logEventGameOpened returns early unless isInited is true, so it must come after the
		// assignment above.
		logEventGameOpened();
		
		// A session restored at start-up gets the same gift as LoginCallback; the Prefs
		// first-login flag limits the gift to one grant while that flag stays set.
		if (FB.IsLoggedIn) {
			if (Prefs.IsFirstFBLogin()) {
				Prefs.SaveCoins(Prefs.LoadCoins() + FbLoginGift);
				Prefs.SetFirstFBLogin();
			}
			GetGameFriends();
		}
	}

	/// <summary>
	/// The SDK calls this when its UI covers or uncovers the game; a timeScale of 0 freezes
	/// time-driven gameplay until it is shown again.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		FbDebug.Log("OnHideUnity");
		if (!isGameShown) {
			Time.timeScale = 0;
		}
		else {
			Time.timeScale = 1;
		}
	}
	
	
	//
	// Login
	//
	
	public void Login() {
		// Login is silently ignored before initialisation completes and when a session already
		// exists.
		if (!isInited)
			return;
		
		if (!FB.IsLoggedIn) {
			FB.Login("basic_info,publish_actions", LoginCallback);
		}
	}
	
	/// <summary>
	/// Kept across calls: the parameterless Login does not clear it, so a callback stored earlier
	/// still runs on later logins.
	/// </summary>
	private FacebookDelegate loginCallback = null;
	public void Login(FacebookDelegate loginCallback) {
		if (!isInited)
			return;
		
		if (!FB.IsLoggedIn) {
			this.loginCallback = loginCallback;
			FB.Login("basic_info,publish_actions", LoginCallback);
		}
	}

	/// <summary>
	/// The caller's callback runs before the gift is added, so coins read inside it show the
	/// balance without the gift.
	/// </summary>
	private void LoginCallback(FBResult result)
	{
		FbDebug.Log("LoginCallback");
		if (loginCallback != null)
			loginCallback(result);
		
		if (FB.IsLoggedIn) {
			if (Prefs.IsFirstFBLogin()) {
				Prefs.SaveCoins(Prefs.LoadCoins() + FbLoginGift);
				Prefs.SetFirstFBLogin();
			}
			GetGameFriends();
		}
	}
	
	public bool IsLoggedIn() {
		if (!isInited)
			return false;
		return FB.IsLoggedIn;
	}
	
	
	//
	// Score
	//
	
	public void ShareScore(int score, bool hasNewHighScore, int highScore, int killings, int savings) {
		this.score = score;
		this.highScore = highScore;
		this.hasNewHighScore = hasNewHighScore;
		this.killings = killings;
		this.savings = savings;
		
		FbDebug.Log("Logged in. ID: " + FB.UserId);
		string caption = String.Empty;
		string link = String.Empty;
		string name = String.Empty;
		string description = String.Empty;
		string message = String.Empty;
		string mediaSource = String.Empty;
		string actionText = String.Empty;
		string actionLink = String.Empty;
		string reference = String.Empty;
		Dictionary<string, string[]> properties = null;

		if (score == 0) {
			link = "http://share.example/play";
			name = "Let's play Air Force 306!";
			description = "I couldn't get a score, friends! Can you?";
			message = "As a corrupt fighter, fly your Apache, kill your people and save foreigners! Collect coins, upgrade the Apache, get more score and beat your friends! Play on facebook or download from Google Play!";
			mediaSource = "https://media.example/icon.png";
		}
		else {
			string strCitizen = killings == 1 ? " citizen" : " citizens";
			string strTourist = savings == 1 ? " tourist" : " tourists";
			link = "http://share.example/play";
			name = "I've just scored " + score + " in Air Force 306!";
			description = "I've killed " + killings + strCitizen + " and saved " + savings + strTourist + "!";
			message = "As a corrupt fighter, fly your Apache, kill your people and save foreigners! Collect coins, upgrade the Apache, get more score and beat your friends! Play on facebook or download from Google Play!";
			mediaSource = "https://media.example/icon.png";
		}

		// No callback is passed, so the result of the feed dialog is not reported back.
		FB.Feed( toId:caption, link:link, linkName:name, linkCaption:description, linkDescription:message, picture:mediaSource, mediaSource:actionText, actionName:actionLink, actionLink:reference, reference:"", properties:properties, callback:null );
	}
	
	public void UploadHightScore(int highScore) {
		this.highScore = highScore;
		if (FB.IsLoggedIn) {
			Dictionary<string, string> query = new Dictionary<string, string>();
			// The score is posted as a string form field; the response is only logged.
			query["score"] = String.Empty + highScore;
			FB.API("/" + FB.UserId + "/scores", HttpMethod.POST, r => {
				FbDebug.Log(r.Text + ", " + r.Error);
			}, query);
		}
	}
	
	/// <summary>
	/// Scans the entries listed before the signed-in user's own entry, nearest first, and returns
	/// the first whose score is at least highScore. With [A 500, B 300, Me 100] and highScore 250,
	/// B is checked first and returned.
	/// </summary>
	public FBFriend GetNextFriendToBeat(int highScore) {
		if (Friends == null || Friends.Count == 0)
			return null;
		this.highScore = highScore;

		int iter = 0;
		for (iter = 0; iter < Friends.Count; iter++) {
			if (Friends[iter].Id.Equals(FB.UserId))
				break;
		}
		int myPosition = iter;
		
		iter--;
		for (; iter >= 0; iter--) {
			if (highScore <= Friends[iter].Score)
				return Friends[iter];
		}
		
		// No earlier entry reaches highScore, so the user's own entry is returned, or null without one.
		return myPosition < Friends.Count ? Friends[myPosition] : null;
	}
	
	
	//
	// Friends
	//
	
	public bool IsFriendListReady() {
		if (isGettingFriends)
			return false;
		if (Me == null)
			return false;
		if (Friends == null || Friends.Count == 0)
			return false;
		return true;
	}
	
	public void GetGameFriends() {
		if (isGettingFriends)
			return;
		if (FB.IsLoggedIn) {
			isGettingFriends = true;
			// One request returns the app's score entries, each carrying a score and the user's id
			// and name.
			FB.API("/" + FB.AppId + "/scores?fields=score,user.fields(id,name)", HttpMethod.GET, GetGameFriendsCallback);
		}
	}
	
	private void GetGameFriendsCallback(FBResult r) {
		// Clearing the flag on error lets a later GetGameFriends call retry.
		if (r.Error != null) {
			Debug.LogError(r.Error);
			isGettingFriends = false;
			return;
		}
		
		Dictionary<string, object> json = Json.Deserialize(r.Text) as Dictionary<string, object>;
		object data;
		
		// scores
		if (json.TryGetValue("data", out data)) {
			List<object> dataList = (List<object>) data;
			Friends = new List<FBFriend>(dataList.Count);
			for (int i = 0; i < dataList.Count; i++) {
				FBFriend friend = new FBFriend();
				Dictionary<string, object> dataDic = (Dictionary<string, object>)dataList[i];
				object userData;
				// user
				if (dataDic.TryGetValue("user", out userData)) {
					friend.Id = (string)((Dictionary<string, object>)userData)["id"];
					friend.Name = (string)((Dictionary<string, object>)userData)["name"];
				}
				// score
				object score;
				if (dataDic.TryGetValue("score", out score)) {
					// MiniJSON yields integers as long; Int32.Parse throws if the value is outside
					// the int range.
					friend.Score = Int32.Parse(((long)score).ToString());
				}
				
				// store personal score
				if (friend.Id.Equals(FB.UserId)) {
					if (friend.Score > Prefs.LoadBestScore())
						Prefs.SaveBestScore(friend.Score);
					Me = new FBFriend();
					Me.Id = FB.UserId;
					Me.Name = friend.Name;
					Me.Score = friend.Score;
				}
				
				Friends.Add(friend);
			}
		}
		
		// Pictures load only when there are entries; otherwise loading ends here.
		if (Friends != null && Friends.Count > 0) {
			logEventUser();
			friendPicIterator = 0;
			loadFriendPicture();
		}
		else {
			isGettingFriends = false;
		}
	}
	
	private int friendPicIterator = 0;
	private void loadFriendPicture() {
		// Requests the picture for the entry at friendPicIterator; its callback advances the index
		// and issues the next request.
		FB.API(FacebookController.GetPictureURL(Friends[friendPicIterator].Id, 64, 64), HttpMethod.GET, loadFriendPictureCallback);
	}
	
	/// <summary>
	/// A failed picture leaves Picture unset, but the chain still moves on to the next friend.
	/// </summary>
	private void loadFriendPictureCallback(FBResult r) {
		if (r.Error != null) {
			Debug.LogError(r.Error);
		}
		else {
			Friends[friendPicIterator].Picture = r.Texture;
			if (Me != null && Friends[friendPicIterator].Id.Equals(Me.Id)) {
				Me.Picture = r.Texture;
			}
		}
		friendPicIterator++;
		if (friendPicIterator < Friends.Count)
			loadFriendPicture();
		else
			isGettingFriends = false;
	}
	
	/// <summary>
	/// Each given option is appended after "?g"; for example, ("42", 64, 64) yields
	/// "/42/picture?g&amp;width=64&amp;height=64", and with no options the URL is just
	/// "/42/picture".
	/// </summary>
	public static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null) {
		string url = string.Format("/{0}/picture", facebookID);
		string query = width != null ? "&width=" + width.ToString() : string.Empty;
		query += height != null ? "&height=" + height.ToString() : string.Empty;
		query += type != null ? "&type=" + type : string.Empty;
		
		if (query != string.Empty)
			url += ("?g" + query);
		
		return url;
	}
	
	/// <summary>
	/// The caller's delegate is stored and receives the reward result; the dialog itself reports to
	/// inviteFriendsCallback.
	/// </summary>
	public void InviteFriends(FacebookDelegate invitefriendsCallback) {
		this.invitefriendsCallback = invitefriendsCallback;
		FB.AppRequest(
			"Let's play Air Force 306! Download it if you haven't yet.",
			null,
			string.Empty,
			null,
			null,
			string.Empty,
			"Select friend(s) to invite!",
			inviteFriendsCallback
		);
	}
	
	private FacebookDelegate invitefriendsCallback = null;
	private void inviteFriendsCallback(FBResult result) {
		FbDebug.Log("inviteFriendsCallback");
		if (result != null) {
			// The dialog response has "cancelled" when dismissed, or "request" plus a "to" list of
			// selected IDs when sent.
			var responce = Json.Deserialize(result.Text) as Dictionary<string, object>;
			object obj = 0;
			if (responce.TryGetValue ("cancelled", out obj)) {
				FbDebug.Log("Request cancelled");
			} else if (responce.TryGetValue ("request", out obj)) {
				FbDebug.Log("Request sent");
				object obj2;
				if (responce.TryGetValue ("to", out obj2)) {
					List<object>	selectedIDs = (List<object>) obj2;
					int invited = 0;
					for (int i = 0; i < selectedIDs.Count; i++) {
						// not count duplicate invitation
						if (!alreadyInvited.Contains((string) selectedIDs[i])) {
							alreadyInvited.Add((string) selectedIDs[i]);
							invited++;
						}
					}
					// The event counts every selected ID, including ones already invited.
					if (selectedIDs.Count > 0) {
						logEventFriendInvite(selectedIDs.Count);	
					}
					// Coins are granted only when a caller delegate exists: with 3 selected and 1
					// already invited, invited is 2, coins rise by 10 and the message reports 10.
					if (invitefriendsCallback != null && invited > 0) {
						Prefs.SaveCoins(Prefs.LoadCoins() + invited * FbInviteGift);
						invitefriendsCallback(new FBResult(string.Format(FbInviteGiftWonMsg, invited*FbInviteGift), string.Empty));
					}
				}
			}
		}
	}
	
	// Facebook Analytics
	
	public void LogEventLevel(float level) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// Level is sent as its string form, e.g. 2.5 gives "2.5".
		parameters["Level"] = String.Empty + level;
		FB.AppEvents.LogEvent("Level", 1f, parameters);	
	}
	
	private void logEventGameOpened() {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// Day and hour are taken in UTC, not local time.
		parameters["DayOfWeek"] = DateTime.UtcNow.DayOfWeek;
		parameters["Hour"] = DateTime.UtcNow.Hour;
		FB.AppEvents.LogEvent("Open", 1f, parameters);
	}
	
	public void LogEventUpgrade(string type, float level) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters ["Type"] = type;
		// Combines type and level, e.g. type "X" with level 2 gives "X-2".
		parameters ["Level"] = type + "-" + level;
		FB.AppEvents.LogEvent("Upgrade", 1f, parameters);	
	}
	
	public void LogEventTheme(string name, string displayName) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["ID"] = name;
		parameters["Name"] = name + "-" + displayName;
		FB.AppEvents.LogEvent("Theme", 1f, parameters);	
	}
	
	private void logEventFriendInvite(int count) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Count"] = String.Empty + count;
		// The invite count is also the event's summed value, not 1.
		FB.AppEvents.LogEvent("Friend Invite", count, parameters);	
	}
	
	public void LogEventEvent(string type) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Type"] = type;
		FB.AppEvents.LogEvent("Event", 1f, parameters);	
	}
	
	public void LogEventDebug(string message) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Message"] = message;
		FB.AppEvents.LogEvent("Debug", 1f, parameters);	
	}
	
	public void LogEventGetMoreCoins(string type) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Type"] = type;
		FB.AppEvents.LogEvent("GetMoreCoins", 1f, parameters);	
	}
	
	public void LogEventScore(int score) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Score"] = String.Empty + score;
		FB.AppEvents.LogEvent("Score", 1f, parameters);	
	}
	
	public void LogEventControlType() {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// Reports which control mode Prefs holds: on-screen HUD or "ACC".
		parameters["Type"] = Prefs.IsControlOnHUD() ? "HUD" : "ACC";
		FB.AppEvents.LogEvent("Controls", 1f, parameters);	
	}
	
	public void LogEventInstallUpdate() {
		if (!isInited)
			return;
		// A stored version equal to APP_VERSION means nothing is logged. A null or empty one logs
		// "Setup". Any other logs "Update", e.g. "1.7.0_1.7.1".
		string oldVersion = Prefs.LoadVersion();
		if (APP_VERSION.Equals(oldVersion))
			return;

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Version"] = APP_VERSION;
		if (oldVersion == null || oldVersion.Equals(String.Empty))
			FB.AppEvents.LogEvent("Setup", 1f, parameters);
		else {
			parameters["Old_New"] = oldVersion + "_" + APP_VERSION;
			FB.AppEvents.LogEvent("Update", 1f, parameters);
		}
		
		// Saving the version makes later launches return at the equality check.
		Prefs.SaveVerstion(APP_VERSION);
	}
	
	/// <summary>
	/// Ensures the "User" event is sent at most once per controller instance.
	/// </summary>
	private bool alreadyLoggedEventUser = false;
	private void logEventUser() {
		if (alreadyLoggedEventUser)
			return;
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["ID"] = String.Empty + FB.UserId;
		// Name is "null" when the user's own entry was not found.
		if (Me != null)
			parameters["Name"] = FB.UserId + "-" + Me.Name;
		else
			parameters["Name"] = "null";
		FB.AppEvents.LogEvent("User", 1f, parameters);	
		alreadyLoggedEventUser = true;
	}
	
	public void LogEventCountry(string country0, string country1, string country2, string country3, string country4, string country5, string country6) {
		if (!isInited)
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Local"] = country0;
		parameters["Foreign 1"] = country1;
		parameters["Foreign 2"] = country2;
		parameters["Foreign 3"] = country3;
		parameters["Foreign 4"] = country4;
		parameters["Foreign 5"] = country5;
		parameters["Foreign 6"] = country6;
		FB.AppEvents.LogEvent("Countries", 1f, parameters);	
	}
}
