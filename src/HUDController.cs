/*
 * Draws the immediate-mode HUD and the screens for each game state from OnGUI, reading score,
 * fuel, level, missiles and coins from GameController on every GUI pass. GameController pushes the
 * current state in through SetGameState, and OnGUI switches on that cached value. Game over uses a
 * screenshot handshake. TakeScreenshot sets the flags, OnGUI draws a summary card and marks it
 * ready, LateUpdate starts a coroutine that captures the frame, and the capture then becomes the
 * share button. LowFuelWarning turns on a pulse that Update drives. The class also exposes static
 * ping-pong easing helpers.
 */
using System.Collections;
using Facebook;
using UnityEngine;

public class HUDController : MonoBehaviour 
{
    public Texture TextureTapControlAcc;
    public Texture TextureTapControlHUD;
    public Texture TextureResume;
    public Texture TextureMenu;
    public Texture TextureGameOver;
    public Texture TextureFBLogin;
    public Texture TextureFBShare;
    public Texture TextureCalibrate;

    public Texture TextureFuelBorder;
    public Texture TextureFuelGreen;
    public Texture TextureFuelYellow;
    public Texture TextureFuelRed;
    public Texture TextureBlackTile;
    public Texture TextureGameIcon;
    public Texture TextureGameLogo;
    public Texture TextureGPLogo;
    public Texture TextureActionShare;
    public Texture TextureSkull;
    public Texture TextureLifesaver;
    public Texture TextureCoinIcon;
    public Texture TextureMissileIcon;
    public Texture TextureFuelIcon;
    
    public GUIText GUITextMaxScore, GUITextScore, GUITextScoreShadow1, GUITextScoreShadow2, GUITextScoreShadow3, CoinText, MissileText;
    public Font ScoreFont;
    public GUITexture FuelProgress, FuelProgressBorder, GerrycanIcon, GUITextMaxScoreBG;
    public Camera Minicamera;

    // Game State managed by GameController
    private int gameState;

    // Reference
    private GameController gameController;

    // HUD values
    private float fuelPercentage;

    // Various gui messages
    private MessageBox msgFbGiftWonMsg;

    // Singleton instance.
    private static HUDController instance;

    /// <summary>
    /// colorA is a half-transparent grey and colorB a half-transparent red; the low-fuel pulse
    /// swings the can icon and fuel border between the two.
    /// </summary>
    private bool isLowFuelWarning = false;
    private Color colorA = new Color (0.5f, 0.5f, 0.5f, 0.5f),
        colorB = new Color (0.5f, 50 / 255f, 50 / 255f, 0.5f);
    /// <summary>
    /// While true, the pulse is heading toward colorB and the raised offset pixelInsetB; while
    /// false, it heads back toward colorA and pixelInsetA.
    /// </summary>
    private bool colorFlag;
    /// <summary>
    /// pixelInsetA (0) and pixelInsetB (15) are offsets added to PixelInsetO, the can icon's base
    /// vertical inset that drawHUDInfo recomputes on every GUI pass; PixelInsetOffset holds the
    /// current eased offset.
    /// </summary>
    private float pixelInsetA,
        pixelInsetB = 15.0f,
        PixelInsetOffset,
        PixelInsetO;

    // Returns the instance of this singleton.
    public static HUDController GetInstance() 
    {
        // Returns the component that ran Awake most recently, so it is null before any
        // HUDController has awoken.
        return instance;
    }

    void Awake() 
    {
        // Set in Awake rather than Start so that other scripts' Start methods can already call
        // GetInstance.
        instance = this;
    }

    // Use this for initialization
    void Start () 
    {
        // Needs a scene object named "GameController" that carries a GameController component, or
        // this line throws.
        gameController = GameObject.Find ("GameController").GetComponent<GameController>();   
        gameState = gameController.GetGameState ();
        fuelPercentage = 1.0f;

        // The gift message stays hidden until LoginCallback raises its flag after a first Facebook
        // login.
        msgFbGiftWonMsg = new MessageBox (FacebookController.FbGiftWonMsg);
        msgFbGiftWonMsg.flag = false;
    }

    void Update ()
    {
        if (isLowFuelWarning) {
            lowFuelWarningEffect ();
        }
    }

    /// <summary>
    /// Repeated calls with the same value do nothing. Starting begins the pulse toward colorB, and
    /// stopping snaps the colours back to grey and the icon back to its lower offset.
    /// </summary>
    public void LowFuelWarning (bool start) {
        if (start && !isLowFuelWarning) {
            isLowFuelWarning = true;
            colorFlag = true;
        } else if (!start && isLowFuelWarning) {
            isLowFuelWarning = false;
            colorFlag = false;
            FuelProgressBorder.color = colorA;
            GerrycanIcon.color = colorA;
            GerrycanIcon.pixelInset = new Rect (GerrycanIcon.pixelInset.x, pixelInsetA, 
                                                GerrycanIcon.pixelInset.width, GerrycanIcon.pixelInset.height);
        }
    }

    /// <summary>
    /// Eases colour and offset toward the current target each frame, rising at rate 20 and falling
    /// at rate 10. The direction flips once the green channel is within 0.001 of its target. The
    /// green channel is enough because the two colours differ only in green and blue, by the same
    /// amount. At 60 fps the rise covers the 0.5 to 0.196 gap in about 15 frames and the fall in
    /// about 31. If deltaTime*20 reaches 1, Lerp clamps and the target is hit at once.
    /// </summary>
    private void lowFuelWarningEffect () {
        if (colorFlag) {
            GerrycanIcon.color = Color.Lerp (GerrycanIcon.color, colorB, Time.deltaTime * 20);
            FuelProgressBorder.color = GerrycanIcon.color;
            PixelInsetOffset = Mathf.Lerp (
                PixelInsetOffset, pixelInsetB,
                Time.deltaTime * 20);
            GerrycanIcon.pixelInset = new Rect (GerrycanIcon.pixelInset.x, PixelInsetO + PixelInsetOffset, 
                                                GerrycanIcon.pixelInset.width, GerrycanIcon.pixelInset.height);
            if (Mathf.Abs (GerrycanIcon.color.g - colorB.g) <= 0.001f) {
                colorFlag = false;
                // On arrival, the offset is snapped exactly to its end value so the next
                // half-cycle starts from a fixed point.
                GerrycanIcon.pixelInset = new Rect (GerrycanIcon.pixelInset.x, PixelInsetO + pixelInsetB, 
                                                    GerrycanIcon.pixelInset.width, GerrycanIcon.pixelInset.height);
            }
        } else {
            GerrycanIcon.color = Color.Lerp (GerrycanIcon.color, colorA, Time.deltaTime * 10);
            FuelProgressBorder.color = GerrycanIcon.color;
            PixelInsetOffset = Mathf.Lerp (
                PixelInsetOffset, pixelInsetA,
                Time.deltaTime * 10);
            GerrycanIcon.pixelInset = new Rect (GerrycanIcon.pixelInset.x, PixelInsetO + PixelInsetOffset, 
                                                GerrycanIcon.pixelInset.width, GerrycanIcon.pixelInset.height);
            if (Mathf.Abs (GerrycanIcon.color.g - colorA.g) <= 0.001f) {
                colorFlag = true;
                GerrycanIcon.pixelInset = new Rect (GerrycanIcon.pixelInset.x, PixelInsetO + pixelInsetA, 
                                                    GerrycanIcon.pixelInset.width, GerrycanIcon.pixelInset.height);
            }
        }
    }
    
    // Used to listen to game state changes.
    public void SetGameState (int state) 
    {
        // Only caches the value; OnGUI reads it on its next pass.
        gameState = state;
    }

    public void UpdateHUDInfo (int score, int maxScore, int missileCount, float fuelPercentage, int coins) {
    }

    public GUIStyle style;
    void OnGUI() 
    {
        // Only the state-specific screen changes here; the HUD info and mini-camera frame after
        // the switch are drawn in every state.
        switch (gameState) 
        {
        case GameController.GAME_STATE_STARTED:     
            // The tap-to-start picture is a square as tall as the screen, centred, and which one
            // is shown depends on the control preference.
            float sizeTap = Screen.height;
            float halfSizeTap = sizeTap * 0.5f;
            float halfWidth = Screen.width / 2f;
            float halfHeight = Screen.height / 2f;
            GUI.DrawTexture (
                new Rect (halfWidth - halfSizeTap, halfHeight - halfSizeTap, sizeTap, sizeTap), 
                Prefs.IsControlOnHUD () ? TextureTapControlHUD : TextureTapControlAcc);
            break;
        case GameController.GAME_STATE_PLAYING:
            GameController.GetInstance ().controls.DrawHUDControls ();
            if (GameController.GetInstance ().GetNextFriendToBeat () != null) {
                drawNextFriendToBeat ();
            }
            break;
        case GameController.GAME_STATE_PAUSED:
            // Pause buttons are squares 25% of screen height. Calibrate sits at the centre, Resume
            // starts one button-width right of centre, and Menu starts two widths left of it.
            float menuSize = 0.25f * Screen.height;
            float halfMenuSize = menuSize / 2;
            float pauseHalfWidth = Screen.width / 2f;
            float pauseHalfHeight = Screen.height / 2f;
            if (!gameController.controls.isControlOnHUD) {
                // Only in tilt mode: a copy of the calibrate texture is shifted by the current
                // acceleration times the screen size, so the player sees how far the device is
                // tilted from the calibrated centre.
                Vector3 acc = gameController.controls.accelerometer.GetAcceleration ();
                GUI.DrawTexture (
                    new Rect (pauseHalfWidth - 0.5f * menuSize + acc.x * Screen.width, 
                              pauseHalfHeight - halfMenuSize - acc.y * Screen.height, 
                              menuSize, menuSize), 
                    TextureCalibrate);
                if (GUI.Button (new Rect (pauseHalfWidth - 0.5f * menuSize, pauseHalfHeight - halfMenuSize, menuSize, menuSize), TextureCalibrate)) {
                    gameController.Calibrate();
                }
            }
            if (GUI.Button(new Rect (pauseHalfWidth + menuSize, pauseHalfHeight - halfMenuSize, menuSize, menuSize), TextureResume)) {
                gameController.Resume();
            }
            if (GUI.Button (new Rect (pauseHalfWidth - 2*menuSize, pauseHalfHeight - halfMenuSize, menuSize, menuSize), TextureMenu)) {
                gameController.Menu();
            }
            break;
        case GameController.GAME_STATE_GAMEOVER:
            // While a capture is pending, a summary card is drawn to be photographed; otherwise
            // the normal game-over screen with the captured image is shown.
            if (isTakeScreenshot) {
                float sizeGameIcon = 0.1f * Screen.width;
                float sizeGameLogo = 0.5f * Screen.width;
                float sizeLogoGP = 0.25f * Screen.width;
                float middle = (Screen.width - sizeGameIcon - sizeGameLogo) * 0.5f;
                float startHeightLine = 0.2f * Screen.height;
                if (GameController.GetInstance ().GetNextFriendToBeat () != null) {
                    drawNextFriendToBeat ();
                }
                GUI.DrawTexture (new Rect (middle, startHeightLine, sizeGameIcon, sizeGameIcon), TextureGameIcon);
                GUI.DrawTexture (new Rect (middle + sizeGameIcon, startHeightLine + 0.1f * sizeGameIcon, sizeGameLogo, sizeGameLogo), TextureGameLogo);
                GUI.DrawTexture (new Rect (Screen.width - sizeLogoGP - 5, 5, sizeLogoGP, sizeLogoGP), TextureGPLogo);

                // GUI.skin is shared by every OnGUI caller, so a copy of the label style is saved
                // here and put back at the end of the card.
                GUIStyle prevGUIStyle = new GUIStyle (GUI.skin.label);
                // Each text line is 1/12 of the screen height with a font 70% of that; at 720 px
                // that gives 60 px lines and a 42 px font.
                float labelHeight = 0.5f * Screen.height / 6;
                GUI.skin.label.fontSize = (int)(0.7f * labelHeight);
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;
                int gameOverReason = GameController.GetInstance ().GameOverReason ();
                // Maps the four known game-over reasons to captions; any other reason shows "Game
                // Over!".
                string gameOverMsg = gameOverReason == GameController.EVENT_OUT_OF_FUEL ? "Out of fuel!" :
                    gameOverReason == GameController.EVENT_MOUNTAIN_CRASH ? "Crashed!" :
                    gameOverReason == GameController.EVENT_ROPE_CUT ? "Rope cut!" :
                    gameOverReason == GameController.EVENT_BOMBED ? "Blown Up!" :
                    "Game Over!";
                Rect labelRect = new Rect (0, startHeightLine + sizeGameIcon + 5, Screen.width, labelHeight);
                int killedCount = GameController.GetInstance ().AccKillings ();
                string nativesKilled = "Killed " + killedCount + (killedCount == 1 ? " citizen" : " citizens") + " from";
                Rect label2Rect = new Rect (0, labelRect.y + labelHeight, Screen.width, labelHeight);
                // The local country flag is a 2:1 rectangle, two line-heights wide, centred under
                // the "Killed" line.
                Rect countryRect = new Rect (0.5f * Screen.width - labelHeight, label2Rect.y + labelHeight, 2 * labelHeight, labelHeight);
                GUI.DrawTexture (countryRect, PlayMenuController.Texture2DCountryLocal);
                killedCount = GameController.GetInstance ().AccSavings ();
                string foreignersSaved = "Rescued " + killedCount + (killedCount == 1 ? " foreigner" : " foreigners") + " from";
                Rect label3Rect = new Rect (0, countryRect.y + labelHeight, Screen.width, labelHeight);
                // Six foreign flags are laid out in two rows of three, each 2*labelHeight wide
                // with 5 px gaps, so a row is 6*labelHeight+10 wide and centred. At 720 px that
                // gives 120x60 flags in a 370 px row.
                countryRect.x = 0.5f * (Screen.width - 3 * 2 * labelHeight - 10);
                countryRect.y = label3Rect.y + labelHeight;
                GUI.DrawTexture (countryRect, PlayMenuController.Texture2DCountry [0]);
                countryRect.x += 2 * labelHeight + 5;
                GUI.DrawTexture (countryRect, PlayMenuController.Texture2DCountry [1]);
                countryRect.x += 2 * labelHeight + 5;
                GUI.DrawTexture (countryRect, PlayMenuController.Texture2DCountry [2]);
                countryRect.x = 0.5f * (Screen.width - 3 * 2 * labelHeight - 10);
                countryRect.y += labelHeight + 5;
                GUI.DrawTexture (countryRect, PlayMenuController.Texture2DCountry [3]);
                countryRect.x += 2 * labelHeight + 5;
                GUI.DrawTexture (countryRect, PlayMenuController.Texture2DCountry [4]);
                countryRect.x += 2 * labelHeight + 5;
                GUI.DrawTexture (countryRect, PlayMenuController.Texture2DCountry [5]);

                // Each label is drawn in black, then again in white 2 px right and 2 px up, which
                // gives a drop shadow.
                GUI.skin.label.normal.textColor = Color.black;
                GUI.Label (labelRect, gameOverMsg);
                GUI.Label (label2Rect, nativesKilled);
                GUI.Label (label3Rect, foreignersSaved);

                labelRect.x += 2;
                label2Rect.x += 2;
                label3Rect.x += 2;
                labelRect.y -= 2;
                label2Rect.y -= 2;
                label3Rect.y -= 2;

                GUI.skin.label.normal.textColor = Color.white;
                GUI.Label (labelRect, gameOverMsg);
                GUI.Label (label2Rect, nativesKilled);
                GUI.Label (label3Rect, foreignersSaved);

                GUI.skin.label = prevGUIStyle;
                // Tells LateUpdate the card has been drawn at least once, so the capture can
                // start.
                isReadyForTheScreenshot = true;
            } else {
                float halfWidthD = Screen.width / 2f;
                float halfHeightD = Screen.height / 2f;
                float offsetD = Screen.height / 4f;
                // The captured image takes 40% of the width and height. Two square buttons are
                // stacked beside it: each is half its height minus 2.5 px, so both plus a 5 px gap
                // match its height. At 720 px that is 288 px tall with 141.5 px buttons.
                float sizeShareScreenshot = Screen.width * 0.4f, heightShareScreenshot = Screen.height * 0.4f;
                float sizeBtnD = heightShareScreenshot * 0.5f - 2.5f;
                float middleD = (Screen.width - sizeShareScreenshot - sizeBtnD - 5) * 0.5f;
                float startHeight = halfHeightD - heightShareScreenshot * 0.5f;
                GUI.DrawTexture (new Rect (halfWidthD-offsetD, 0.15f*Screen.height, halfHeightD, halfHeightD), TextureGameOver);
                if (GUI.Button (new Rect (middleD, startHeight, sizeShareScreenshot, heightShareScreenshot), screenshot)) {
                    StartCoroutine (shareScreenShot ());
                }
                float actionShareSize = 0.5f * heightShareScreenshot;
                // The share icon is half the image's height and centred over it.
                GUI.DrawTexture (new Rect (middleD + 0.5f * (sizeShareScreenshot - actionShareSize), startHeight + 0.5f * (heightShareScreenshot - actionShareSize), actionShareSize, actionShareSize), TextureActionShare);
                middleD += sizeShareScreenshot + 5;
                // FB Share
                if (GUI.Button (new Rect (middleD, startHeight, sizeBtnD, sizeBtnD), new GUIContent(TextureFBShare, "Share Score on Facebook"))) {
                    // When already logged in, the score is shared at once; otherwise login runs
                    // first and LoginCallback shares afterwards.
                    if (FacebookController.GetInstance ().IsLoggedIn ()) {
                        gameController.ShareScore ();
                    } else {
                        FacebookController.GetInstance().Login (LoginCallback);
                    }
                }
                if (GUI.Button (new Rect (middleD, startHeight + 5 + sizeBtnD, sizeBtnD, sizeBtnD), TextureMenu)) {
                    gameController.Menu ();
                }
                if (msgFbGiftWonMsg.flag) {
                    // The gift message is shown on each pass, and its flag stays set until Show
                    // returns true.
                    msgFbGiftWonMsg.flag = !msgFbGiftWonMsg.Show ();
                }
            }
            break;
        }
        drawHUDInfo ();
        float sizeMiniCamera = 0.2f * Screen.width;
        float heightMiniCamera = 0.2f * Screen.height;
        // The mini camera takes 20% of each screen dimension at the top-right. Its y is raised by
        // the ad banner height plus 5 px, because camera pixel rects measure from the bottom.
        Minicamera.pixelRect = new Rect (Screen.width - sizeMiniCamera - 5, 
                           Screen.height - heightMiniCamera - AdMob.BannerHeight () - 5,
                           sizeMiniCamera, heightMiniCamera);
        // Converts the camera rect back to GUI coordinates, which measure from the top, so the
        // black tile covers exactly the mini camera's area.
        GUI.DrawTexture (new Rect (Minicamera.pixelRect.x, 
                                          Screen.height - Minicamera.pixelRect.y - Minicamera.pixelRect.height,
                                          Minicamera.pixelRect.width, Minicamera.pixelRect.height), TextureBlackTile);
    }

    /// <summary>
    /// Lays out the left-hand HUD from the top down, using textHeight2 as the running y: score and
    /// best, level bar, fuel can and fuel bar, missiles, coins. A slot is 6% of screen height
    /// (hudHeight/5) and the column is 15% of screen width; at 720 px a slot is 43.2 px.
    /// </summary>
    private void drawHUDInfo () {
        GUIStyle prevGUIStyle = new GUIStyle (GUI.skin.label);
        gameController = GameController.GetInstance ();
        float hudHeight = 0.3f * Screen.height;
        float lextSlotW = 0.15f * Screen.width;
        float slotHeight = hudHeight / 5;


        // Score
        float textHeight = 1.5f * slotHeight;
        GUI.skin.label.font = ScoreFont;
        GUI.skin.label.fontSize = (int)(0.9f * textHeight);
        GUI.skin.label.fontStyle = FontStyle.Bold;
        GUI.skin.label.alignment = TextAnchor.LowerLeft;
        GUI.skin.label.normal.textColor = Color.black;
        string text = "" + gameController.Score ();
        float textWidth = 2.0f;
        float textHeight2 = 1.0f;
        // The score text is measured so that the "Best" label can start just after it.
        Vector2 ssize = GUI.skin.label.CalcScreenSize (GUI.skin.label.CalcSize (new GUIContent (text)));
        float scoreWidth = ssize.x + 5;
        float scoreHeight = textHeight;
        // Black at the top-left and again 3 px lower, then white 3 px to the right, gives the
        // score a thick shadow.
        GUI.Label (new Rect (textWidth, textHeight2, scoreWidth, scoreHeight), text);
        GUI.Label (new Rect (textWidth, textHeight2+3, scoreWidth, scoreHeight), text);
        GUI.skin.label.normal.textColor = Color.white;
        GUI.Label (new Rect (textWidth+3, textHeight2, scoreWidth, scoreHeight), text);
        text = " / Best: " + gameController.BestScore ();
        textWidth += ssize.x + 10;
        GUI.skin.label.font = prevGUIStyle.font;
        GUI.skin.label.fontSize = (int)(0.4f * textHeight);
        ssize = GUI.skin.label.CalcScreenSize (GUI.skin.label.CalcSize (new GUIContent (text)));
        // Moves the smaller "Best" text down by the difference in heights so that it lines up with
        // the bottom of the score.
        textHeight2 += scoreHeight - ssize.y;
        scoreWidth = ssize.x + 5;
        scoreHeight = ssize.y;
        GUI.skin.label.normal.textColor = Color.black;
        GUI.Label (new Rect (textWidth-1, textHeight2+1, scoreWidth, scoreHeight), text);
        GUI.skin.label.normal.textColor = Color.white;
        GUI.Label (new Rect (textWidth, textHeight2, scoreWidth, scoreHeight), text);

        // -> Level progress
        textHeight = 0.5f * slotHeight;
        textWidth = 5;
        textHeight2 += scoreHeight + 5;
        scoreWidth = lextSlotW;
        scoreHeight = textHeight;
        Rect levelRect = new Rect (textWidth, textHeight2, scoreWidth, scoreHeight);
        GUI.DrawTexture (levelRect, TextureBlackTile);
        float currLevelPercentage = gameController.CurrentLevelPercentage ();
        Texture levelGaugeTexture = TextureFuelGreen;
        // Gauge colour: red up to 0.33, yellow up to 0.67, green above. The bar's width scales
        // with the percentage over a black background of full width.
        if (currLevelPercentage <= 0.33f) {
            levelGaugeTexture = TextureFuelRed;
        } else if (currLevelPercentage <= 0.67f) {
            levelGaugeTexture = TextureFuelYellow;
        }
        GUI.DrawTexture (new Rect (textWidth, textHeight2, scoreWidth * currLevelPercentage, scoreHeight), levelGaugeTexture);
        GUI.skin.label.fontSize = (int)(scoreHeight * 0.9f);
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.normal.textColor = Color.black;
        GUI.Label (new Rect (textWidth-1, textHeight2 + 1, scoreWidth, scoreHeight), 
                   "Level: " + (int)gameController.CurrentLevel ());
        GUI.skin.label.normal.textColor = Color.white;
        GUI.Label (levelRect, "Level: " + (int)gameController.CurrentLevel ());

        // -> Gerrycan icon
        textHeight = slotHeight;
        textWidth = 5;
        textHeight2 += scoreHeight + 10;
        scoreWidth = slotHeight;
        scoreHeight = slotHeight;
        // PixelInsetO is the negated running y minus one slot, so the icon's upward-measured inset
        // lands on this row. The low-fuel pulse adds its offset to this value.
        PixelInsetO = -textHeight2 - slotHeight - 1.0f;
        GerrycanIcon.pixelInset = new Rect (textWidth, PixelInsetO, scoreWidth, scoreHeight);
        // -> fuel progress
        textWidth += scoreWidth;
        // The fuel bar fills the rest of the column next to the icon. It is 75% of a slot high and
        // pushed down so that its bottom meets the icon's bottom.
        scoreWidth = lextSlotW - scoreWidth;
        scoreHeight = 0.75f * slotHeight;
        textHeight2 += slotHeight - scoreHeight;
        Texture fuelGaugeTexture = TextureFuelGreen;
        fuelPercentage = gameController.FuelPercentage ();
        if (fuelPercentage <= 0.33f) {
            fuelGaugeTexture = TextureFuelRed;
        } else if (fuelPercentage <= 0.67f) {
            fuelGaugeTexture = TextureFuelYellow;
        }
        GUI.DrawTexture (new Rect (textWidth, textHeight2, scoreWidth * fuelPercentage, scoreHeight), fuelGaugeTexture);
        // The border GUITexture is 1 px larger on each side than the bar, with y negated the same
        // way as for the icon.
        FuelProgressBorder.pixelInset = new Rect (textWidth - 1, -textHeight2 - scoreHeight - 1, 
                                                  scoreWidth + 2, scoreHeight + 2);

        // -> missile count icon
        textHeight = slotHeight;
        textWidth = 5;
        textHeight2 += scoreHeight + 5;
        scoreWidth = slotHeight;
        scoreHeight = slotHeight;
        GUI.DrawTexture (new Rect (textWidth, textHeight2, scoreWidth, scoreHeight), TextureMissileIcon);
        GUI.skin.label.fontSize = (int)(slotHeight * 0.9f);
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        // The missile row and the coin row below it share one layout: a square icon one slot high,
        // then " x N" with a 1 px black shadow.
        text = " x " + gameController.Missiles ();
        ssize = GUI.skin.label.CalcScreenSize (GUI.skin.label.CalcSize (new GUIContent (text)));
        textWidth += scoreWidth;
        scoreWidth = ssize.x + 5;
        GUI.skin.label.normal.textColor = Color.black;
        GUI.Label (new Rect (textWidth-1, textHeight2 + 1, scoreWidth, scoreHeight), text);
        GUI.skin.label.normal.textColor = Color.white;
        GUI.Label (new Rect (textWidth, textHeight2, scoreWidth, scoreHeight), text);
        textHeight = slotHeight;
        textWidth = 5;
        textHeight2 += scoreHeight + 5;
        scoreWidth = slotHeight;
        scoreHeight = slotHeight;
        GUI.DrawTexture (new Rect (textWidth, textHeight2, scoreWidth, scoreHeight), TextureCoinIcon);
        GUI.skin.label.fontSize = (int)(slotHeight * 0.9f);
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        text = " x " + gameController.Coins ();
        ssize = GUI.skin.label.CalcScreenSize (GUI.skin.label.CalcSize (new GUIContent (text)));
        textWidth += scoreWidth;
        scoreWidth = ssize.x + 5;
        GUI.skin.label.normal.textColor = Color.black;
        GUI.Label (new Rect (textWidth-1, textHeight2 + 1, scoreWidth, scoreHeight), text);
        GUI.skin.label.normal.textColor = Color.white;
        GUI.Label (new Rect (textWidth, textHeight2, scoreWidth, scoreHeight), text);

        // Restores the shared label style that was changed while drawing.
        GUI.skin.label = prevGUIStyle;
    }

    // draws the next friend to beat
    private void drawNextFriendToBeat () {
        // Screen.height minus the camera rect's y is the GUI y of the mini camera's bottom edge,
        // so this panel sits 5 px below it at the same 20% width.
        float height = Screen.height - Minicamera.pixelRect.y + 5;
        float width = 0.2f * Screen.width;
        float imageHeight = 0.1f * Screen.height;
        Rect rect = new Rect (Screen.width - width - 5, height, width, imageHeight);
        GUI.DrawTexture (rect, TextureBlackTile);
        GameController.GetInstance ().GetNextFriendToBeat ().Draw (rect);
    }

    private bool isTakeScreenshot, isReadyForTheScreenshot, isAlreadyStarted;
    private Texture2D screenshot;
    /// <summary>
    /// Draws the same red/yellow/green level gauge 25 px high, placed 30 px above the top of the
    /// max-score background texture, converted to GUI coordinates.
    /// </summary>
    private void drawLevelProgress () {
        GUIStyle prevGUIStyle = new GUIStyle (GUI.skin.label);
        Rect levelRect = new Rect (GUITextMaxScoreBG.pixelInset.x, 
            Screen.height - GUITextMaxScoreBG.pixelInset.y - GUITextMaxScoreBG.pixelInset.height - 30, 
            GUITextMaxScoreBG.pixelInset.width, 25);
        GUI.DrawTexture (levelRect, TextureBlackTile);
        float currLevelPercentage = GameController.GetInstance ().CurrentLevelPercentage ();
        Texture levelGaugeTexture = TextureFuelGreen;
        if (currLevelPercentage <= 0.33f) {
            levelGaugeTexture = TextureFuelRed;
        } else if (currLevelPercentage <= 0.67f) {
            levelGaugeTexture = TextureFuelYellow;
        }
        GUI.DrawTexture (new Rect (levelRect.x, levelRect.y, 
            levelRect.width * currLevelPercentage, levelRect.height), levelGaugeTexture);
        GUI.skin.label.fontSize = (int)(levelRect.height * 0.9f);
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.normal.textColor = Color.black;
        GUI.Label (new Rect (levelRect.x-1, levelRect.y + 1, levelRect.width, 
            levelRect.height), "Level: " + (int)GameController.GetInstance ().CurrentLevel ());
        GUI.skin.label.normal.textColor = Color.white;
        GUI.Label (levelRect, "Level: " + (int)GameController.GetInstance ().CurrentLevel ());
        GUI.skin.label = prevGUIStyle;
    }

    /// <summary>
    /// A full bar is 255 px wide. Its x of -65 minus the width keeps the right edge fixed at -65,
    /// so the bar shrinks from the left; at 0.5 it is 127.5 px wide at x -192.5. The yellow
    /// threshold here is 0.66.
    /// </summary>
    private void drawFuelProgress () {
        Texture fuelProgressTexture;
        if (fuelPercentage <= 0.33f) {
            fuelProgressTexture = TextureFuelRed;
        } else if (fuelPercentage <= 0.66f) {
            fuelProgressTexture = TextureFuelYellow;
        } else {
            fuelProgressTexture = TextureFuelGreen;
        }
        FuelProgress.texture = fuelProgressTexture;
        float fuelPerW = 255 * fuelPercentage;
        FuelProgress.pixelInset = new Rect (-65 - fuelPerW, FuelProgress.pixelInset.y, 
                        fuelPerW, FuelProgress.pixelInset.height);
    }

    void LoginCallback (FBResult result) 
    {
        // Continues a share that started while logged out: if login succeeded the score is shared,
        // and on a first login the gift message is queued too.
        if (FacebookController.GetInstance ().IsLoggedIn ()) {
            if (Prefs.IsFirstFBLogin ()) {
                msgFbGiftWonMsg.flag = true;
            }
            gameController.ShareScore ();
        }
    }

    public static bool ColorApproximately (Color a, Color b) {
        // Compares r, g and b within 0.01 each and ignores alpha.
        return Mathf.Abs(a.r - b.r) <= 0.01f && Mathf.Abs(a.g - b.g) <= 0.01f && Mathf.Abs(a.b - b.b) <= 0.01f;
    }

    /// <summary>
    /// Eases color toward the target colorD, and when it arrives swaps colorD between the two ends.
    /// isPing is true while heading to colorB, so pingSpeed applies on the way there and pongSpeed
    /// on the way back. colorD is matched against colorA exactly, so any other starting target is
    /// treated as colorB and the next target becomes colorA.
    /// </summary>
    public static Color PingPong (ref Color color, Color colorA, Color colorB, ref Color colorD, ref bool isPing, float pingSpeed, float pongSpeed) {
        if (ColorApproximately(color, colorD)) {
            if (colorD.Equals (colorA)) {
                colorD = colorB;
                isPing = true;
            } else {
                colorD = colorA;
                isPing = false;
            }
        }
        color = Color.Lerp (color, colorD, Time.deltaTime * (isPing ? pingSpeed : pongSpeed));
        return color;
    }

    public static bool Approximately (float a, float b) {
        // The tolerance is 0.1, so the float ping-pong turns around within 0.1 of each end.
        return Mathf.Abs(a - b) <= 0.1f;
    }

    public static float PingPong (ref float valuef, float valuefA, float valuefB, ref float valuefD, ref bool isPing, float pingSpeed, float pongSpeed) {
        if (Approximately(valuef, valuefD)) {
            if (valuefD == valuefA) {
                valuefD = valuefB;
                isPing = true;
            } else {
                valuefD = valuefA;
                isPing = false;
            }
        }
        valuef = Mathf.Lerp (valuef, valuefD, Time.deltaTime * (isPing ? pingSpeed : pongSpeed));
        return valuef;
    }
    /// <summary>
    /// Same as the overload above, but takes deltaTime from the caller, for example an unscaled
    /// time, instead of Time.deltaTime.
    /// </summary>
    public static float PingPong (ref float valuef, float valuefA, float valuefB, ref float valuefD, ref bool isPing, float pingSpeed, float pongSpeed, float deltaTime) {
        if (Approximately(valuef, valuefD)) {
            if (valuefD == valuefA) {
                valuefD = valuefB;
                isPing = true;
            } else {
                valuefD = valuefA;
                isPing = false;
            }
        }
        valuef = Mathf.Lerp (valuef, valuefD, deltaTime * (isPing ? pingSpeed : pongSpeed));
        return valuef;
    }

    public void TakeScreenshot () {
        // Clearing the ready flag makes the capture wait until OnGUI has drawn the summary card at
        // least once after this call.
        isReadyForTheScreenshot = false;
        isTakeScreenshot = true;
    }

    void LateUpdate()
    {
        if (!isTakeScreenshot || !isReadyForTheScreenshot) {
            return;    // don't come any further unless we are drawing the GUI
        }

        // isAlreadyStarted prevents a second capture coroutine from starting on later frames while
        // both flags are still set.
        if (!isAlreadyStarted) {
            StartCoroutine (takeScreenShot ());
        }
        isAlreadyStarted = true;
    }

    void OnDestroy () {
        if (null != screenshot) {
            // The captured Texture2D was created at runtime, so it is destroyed along with this
            // component.
            Destroy (screenshot);
        }
    }

    /// <summary>
    /// Saves the screenshot as a PNG file and hands it to the native share
    /// </summary>
    IEnumerator shareScreenShot () {
        // Encodes the capture as PNG, writes it under persistentDataPath, and polls every 0.5 s
        // until the file exists. It then passes the file path to a static Android Java "Share"
        // method.
        byte[] bytes = screenshot.EncodeToPNG();
        string path = Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + "AirForce306_Screenshot.png";
        System.IO.File.WriteAllBytes (path, bytes);
        while (!System.IO.File.Exists (path)) {
            yield return new WaitForSeconds(0.5f);
        }
        using (AndroidJavaClass jc = new AndroidJavaClass ("com.tellemex.airforce306.FileShare")) {
            jc.CallStatic ("Share", path);
        }
    }

    /// <summary>
    /// Get the screenshot, that will be offered for sharing
    /// </summary>
    IEnumerator takeScreenShot () {
        // The 0.5 s wait and the end-of-frame wait ensure the card drawn by OnGUI is in the frame
        // buffer before ReadPixels copies the full screen.
        yield return new WaitForSeconds (0.5f);
        yield return new WaitForEndOfFrame();
        screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // Apply uploads the pixels so the texture can be drawn as the share button.
        screenshot.Apply();
        // Clearing both flags sends OnGUI back to the game-over screen, which now shows this
        // capture.
        isTakeScreenshot = false;
        isReadyForTheScreenshot = false;
    }
}
