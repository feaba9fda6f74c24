/*
 * Runs the country menu. On first use it loads a comma-separated country list and one flag per
 * name into static lists. It restores seven saved selection indices into combo boxes, writing
 * defaults on the very first run. It draws an animated layout with one home box and two rows of
 * three visitor boxes. On Next it saves the indices, turns them into underscore names, logs them
 * and loads the flag textures into static fields before the scene changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayMenuController : MonoBehaviour {
	
	// Imported
	public Texture TextureBG = null;
	public Texture TextureBlackTile = null;
	public Texture TextureCountries = null;
	public Texture TextureNext = null;
	public Texture TexturePrevious = null;
	/// <summary>
	/// Flag textures for the chosen countries, filled only when Next is pressed.
	/// </summary>
	public static Texture2D Texture2DCountryLocal = null;
	public static Texture2D[] Texture2DCountry = null;
	/// <summary>
	/// Static, so the list is built once per run and survives scene reloads; a combo box
	/// SelectionIndex indexes both lists.
	/// </summary>
	static List<string> countries = null; // create this when GUI is first displayed and not until then
	/// <summary>
	/// Parallel to countries, in the same order.
	/// </summary>
	static List<GUIContent> countriesGui = null; // create this GUI latter so we can store sinle texture only 
	// Animate the create game button
	Color textColor = Color.white;
	Color colorDest = Color.green;
	bool isPing = true;
	float textSizeDest = 3.0f;
	bool textSizeIsPing = true;
	/// <summary>
	/// cbcl holds the home country; cbc0 to cbc5 hold the six visitor countries.
	/// </summary>
	ComboBox cbcl = null;
	ComboBox cbc0 = null;
	ComboBox cbc1 = null;
	ComboBox cbc2 = null;
	ComboBox cbc3 = null;
	ComboBox cbc4 = null;
	ComboBox cbc5 = null;
	/// <summary>
	/// Extra font size added to the header labels, animated between 0 and 3.
	/// </summary>
	float textSize = 0;
	private bool isPlayPressed;
	// Default countries
	public static string CountryLocal = "Egypt";
	public static string Country0 = "United_States_of_America";
	public static string Country1 = "United_Kingdom";
	public static string Country2 = "Germany";
	public static string Country3 = "Italy";
	public static string Country4 = "France";
	public static string Country5 = "Canada"; 
	private AndroidJavaObject joPlayMenu;

	// Use this for initialization
	void Awake () {
	}

	void Start () {
		if (null == countries) { // to save texture memory only create this when the GUI is created first
			string countriesTXT = Resources.Load ("Textures/Flags/_countries").ToString();
			// One big load is faster than multiple small ones
			string [] countriesArray = countriesTXT.Split (',');
			countries = new List<string>(countriesArray.Length);
			countriesGui = new List<GUIContent> (countriesArray.Length);
			foreach (string country in countriesArray) {
				countries.Add (country);
				// Flag resources use underscores in place of spaces, while the GUI shows the name
				// with spaces.
				Texture2D tex2d = (Texture2D)Resources.Load ("Textures/Flags/" + country.Replace (' ', '_'));
				GUIContent guiContent = new GUIContent (country, tex2d);
				countriesGui.Add (guiContent);
			}
		}
		isPlayPressed = false;
		// Set default countries if not selected
		if (PlayerPrefs.GetInt ("CountriesFlag") == 0) {
			PlayerPrefs.SetInt ("cl", 58);
			PlayerPrefs.SetInt ("c0", 210);
			PlayerPrefs.SetInt ("c1", 211);
			PlayerPrefs.SetInt ("c2", 73);
			PlayerPrefs.SetInt ("c3", 68);
			PlayerPrefs.SetInt ("c4", 162);
			PlayerPrefs.SetInt ("c5", 95);
			PlayerPrefs.SetInt ("CountriesFlag", 1);
		}
		cbcl = new ComboBox ();
		// Each box starts from its saved index into the country list.
		cbcl.SelectionIndex = PlayerPrefs.GetInt ("cl");
		cbc0 = new ComboBox ();
		cbc0.SelectionIndex = PlayerPrefs.GetInt ("c0");
		cbc1 = new ComboBox ();
		cbc1.SelectionIndex = PlayerPrefs.GetInt ("c1");
		cbc2 = new ComboBox ();
		cbc2.SelectionIndex = PlayerPrefs.GetInt ("c2");
		cbc3 = new ComboBox ();
		cbc3.SelectionIndex = PlayerPrefs.GetInt ("c3");
		cbc4 = new ComboBox ();
		cbc4.SelectionIndex = PlayerPrefs.GetInt ("c4");
		cbc5 = new ComboBox ();
		cbc5.SelectionIndex = PlayerPrefs.GetInt ("c5");
	}
	
	// Update is called once per frame
	void Update () {
		SceneNavigator.HandleEscape ();
	}
	
	void OnGUI () {
		textColor = HUDController.PingPong (ref textColor, Color.white, Color.green, ref colorDest, ref isPing, 12, 6);
		// Copies of the skin styles, because the code below changes GUI.skin globally; they are
		// put back at the end.
		GUIStyle tmpLabelStyle= new GUIStyle (GUI.skin.label);
		GUIStyle tmpButtonStyle= new GUIStyle (GUI.skin.button);
		// Draw gradient gray background
		MenuScreen.DrawBG (TextureBG, TextureBlackTile);
		// Draw title and get its height
		float titleHeight = MenuScreen.DrawTitle ("Countries", TextureCountries, TextureBlackTile);
		// Nothing below works without the list, so only the background and title are drawn.
		if (null == countries)
			return;
		// Left and right navigation buttons
		int ret = MenuScreen.NavigationButtons (TextureNext, TexturePrevious);
		if (ret == -1)
			SceneNavigator.Previous ();
		
		
		// Description
		Rect clientArea = MenuScreen.GetClientArea ();
		float clientX = clientArea.x + 5;
		float clientY = clientArea.y + 5;
		// A description line is 0.8 of one twelfth of the client height, and six lines are
		// reserved: a height of 600 gives 40 per line and 240 in total.
		float descriptionHeight = 0.8f * (clientArea.height / 12);
		float descriptionTotalHeight = 6 * descriptionHeight;
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		GUI.skin.label.fontSize = (int)descriptionHeight;
		
		GUI.Label (new Rect (clientX, clientY, clientArea.width - 10, clientArea.height), 
		           " Imagine that the system in your country has been taken down and got controlled by a group of corrupt military commanders.\n Now, you are a fighter in the air force and your MISSION is to KILL LOCAL civilians and to RESCUE FOREIGNER tourists!\n Select your country from below and six other different nationalities for the tourists.");
		
		// Select Country
		clientY += descriptionTotalHeight;
		// Back to a full twelfth, 50 in that example, for the header bars.
		descriptionHeight /= 0.8f;
		int labelFontSize = GUI.skin.label.fontSize;
		GUI.skin.label.fontSize = (int)(labelFontSize + textSize);
		// Updated after use, so the next call draws with the new size.
		textSize = HUDController.PingPong (ref textSize, 0, 3, ref textSizeDest, ref textSizeIsPing, 5, 2);
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.skin.label.normal.textColor = textColor;
		GUI.DrawTexture (new Rect (clientArea.x, clientY, clientArea.width, descriptionHeight), TextureBlackTile);
		GUI.Label (new Rect (clientArea.x, clientY, clientArea.width, clientArea.height), "> Select Your Country <");
		GUI.skin.label.normal.textColor = tmpLabelStyle.normal.textColor;
		
		// Country Comboboxes
		clientY += descriptionHeight;
		// Three columns with small gaps: a width of 900 gives 293.3 per box.
		float buttonWidth = (clientArea.width - 20) / 3;
		// Height left after the description, two header bars and 25 of padding, split into three
		// rows: 600 - 240 - 100 - 25 = 235, giving 78.3.
		float buttonHeight = (clientArea.height - descriptionTotalHeight - 2 * descriptionHeight - 25) / 3;
		// The home box is centred on the whole screen, not on the client area.
		clientX = (Screen.width - buttonWidth) / 2;
		// The open drop-down list covers the middle half of the client width; all seven boxes
		// share it and the same content list.
		Rect listRect = new Rect (clientArea.width * 0.25f, clientArea.y + 10, clientArea.width * 0.5f, clientArea.height - 20);
		// Draw the drop-down list
		clientY += 5;
		cbcl.View (new Rect (clientX, clientY, buttonWidth - 0, buttonHeight - 0), listRect, countriesGui, true);
		clientY += buttonHeight + 5;
		
		// Select Country
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.skin.label.normal.textColor = textColor;
		GUI.DrawTexture (new Rect (clientArea.x, clientY, clientArea.width, descriptionHeight), TextureBlackTile);
		GUI.Label (new Rect (clientArea.x, clientY, clientArea.width, clientArea.height), "> Select Foreigners' Countries <");
		GUI.skin.label.normal.textColor = tmpLabelStyle.normal.textColor;
		// The label font size goes back to the description size before the visitor rows.
		GUI.skin.label.fontSize = labelFontSize;
		// Country Comboboxes
		clientY += 5;
		clientY += descriptionHeight;
		// Row 1
		clientX = 5;
		cbc0.View (new Rect (clientX, clientY, buttonWidth - 0, buttonHeight - 0), listRect, countriesGui, true);
		clientX += buttonWidth + 5;
		cbc1.View (new Rect (clientX, clientY, buttonWidth - 0, buttonHeight - 0), listRect, countriesGui, true);
		clientX += buttonWidth + 5;
		cbc2.View (new Rect (clientX, clientY, buttonWidth - 0, buttonHeight - 0), listRect, countriesGui, true);
		clientY += buttonHeight + 5;
		// Row 2
		clientX = 5;
		cbc3.View (new Rect (clientX, clientY, buttonWidth - 0, buttonHeight - 0), listRect, countriesGui, true);
		clientX += buttonWidth + 5;
		cbc4.View (new Rect (clientX, clientY, buttonWidth - 0, buttonHeight - 0), listRect, countriesGui, true);
		clientX += buttonWidth + 5;
		cbc5.View (new Rect (clientX, clientY, buttonWidth - 0, buttonHeight - 0), listRect, countriesGui, true);
		// Restores the skins changed above.
		GUI.skin.label = tmpLabelStyle;
		GUI.skin.button = tmpButtonStyle;
		
		
		if (ret == 1) {
			isPlayPressed = true;
			PlayerPrefs.SetInt ("cl", cbcl.SelectionIndex);
			PlayerPrefs.SetInt ("c0", cbc0.SelectionIndex);
			PlayerPrefs.SetInt ("c1", cbc1.SelectionIndex);
			PlayerPrefs.SetInt ("c2", cbc2.SelectionIndex);
			PlayerPrefs.SetInt ("c3", cbc3.SelectionIndex);
			PlayerPrefs.SetInt ("c4", cbc4.SelectionIndex);
			PlayerPrefs.SetInt ("c5", cbc5.SelectionIndex);
			// Names are stored with underscores because they load flags and are logged.
			CountryLocal = countries [cbcl.SelectionIndex].Replace (' ', '_');
			Country0 = countries [cbc0.SelectionIndex].Replace (' ', '_');
			Country1 = countries [cbc1.SelectionIndex].Replace (' ', '_');
			Country2 = countries [cbc2.SelectionIndex].Replace (' ', '_');
			Country3 = countries [cbc3.SelectionIndex].Replace (' ', '_');
			Country4 = countries [cbc4.SelectionIndex].Replace (' ', '_');
			Country5 = countries [cbc5.SelectionIndex].Replace (' ', '_');
			FacebookController.GetInstance ().LogEventCountry (CountryLocal, Country0, Country1, Country2, Country3, Country4, Country5);
			// Flags are loaded now, so the next scene can read them from the static fields.
			Texture2DCountryLocal = (Texture2D)Resources.Load ("Textures/Flags/" + CountryLocal);
			Texture2DCountry = new Texture2D[6];
			Texture2DCountry [0] = (Texture2D)Resources.Load ("Textures/Flags/" + Country0);
			Texture2DCountry [1] = (Texture2D)Resources.Load ("Textures/Flags/" + Country1);
			Texture2DCountry [2] = (Texture2D)Resources.Load ("Textures/Flags/" + Country2);
			Texture2DCountry [3] = (Texture2D)Resources.Load ("Textures/Flags/" + Country3);
			Texture2DCountry [4] = (Texture2D)Resources.Load ("Textures/Flags/" + Country4);
			Texture2DCountry [5] = (Texture2D)Resources.Load ("Textures/Flags/" + Country5);
			SceneNavigator.Next ();
		}
        
	}
	
	/// <summary>
	/// Shows a loading text and an AdMob banner, loads flags from the current static names, then
	/// moves on.
	/// </summary>
	IEnumerator loadGame () {
		GameObject.Find ("Loading").GetComponent<GUIText> ().text = "Loading ...";
		AdMob.ShowBanner ();
		Texture2DCountryLocal = (Texture2D)Resources.Load ("Textures/Flags/" + CountryLocal);
		Texture2DCountry = new Texture2D[6];
		Texture2DCountry [0] = (Texture2D)Resources.Load ("Textures/Flags/" + Country0);
		Texture2DCountry [1] = (Texture2D)Resources.Load ("Textures/Flags/" + Country1);
		Texture2DCountry [2] = (Texture2D)Resources.Load ("Textures/Flags/" + Country2);
		Texture2DCountry [3] = (Texture2D)Resources.Load ("Textures/Flags/" + Country3);
		Texture2DCountry [4] = (Texture2D)Resources.Load ("Textures/Flags/" + Country4);
		Texture2DCountry [5] = (Texture2D)Resources.Load ("Textures/Flags/" + Country5);
		SceneNavigator.Next ();
		yield return null;
	}
}
