/*
 * Shop screen that spends saved coins on four upgrade tracks and switches the stored control type.
 * Each track keeps a 1-based level in Prefs: a level's value is the table entry at level-1, and
 * the price of the next upgrade is the cost entry at the current level. Start loads levels,
 * treating 0 as 1, and sets up help boxes and progress bar textures. OnGUI draws the tiles and
 * applies each purchase at once to static fields of PlayerController, GameController and
 * RopeController. The static getters let other code read current values without this screen.
 */
using System;
using UnityEngine;

public class UpgradeController : MonoBehaviour {
    #region Public Fields

    public GUIText CoinText;
    public Texture TextureBG;
    public Texture TextureBlackTile;
    public Texture TextureUpgrade;
    public Texture TextureRope;
    public Texture TextureFuel;
    public Texture TextureAmmo;
    public Texture TextureHandling;
    public Texture TextureCoin;
    public Texture TextureNext;
    public Texture TexturePrevious;

    public Texture TextureControlsHUDOn;
    public Texture TextureControlsHUDOff;
    public Texture TextureControlsAccOn;
    public Texture TextureControlsAccOff;

    public Texture TextureProgressBorder;
    public Texture TextureProgressGreen;
    public Texture TextureProgressYellow;
    public Texture TextureProgressRed;

    public GUIStyle style;
    public GUIStyle style2;

    #endregion

    #region Private Fields

    /// <summary>
    /// Price of reaching the next level, indexed by the current level; Start raises a stored 0 to
    /// 1, so entry 0 is not reached from OnGUI.
    /// </summary>
    private static int[] fuelCoins = { 0, 100, 200, 300, 400, 500, 600 };
    private static int[] missileCoins = { 0, 200, 400, 600, 800, 1000, 1200, 1400, 1600 };
    private static int[] ropeCoins = { 0, 50, 100, 150, 200, 300, 400, 500, 600, 750, 900 };
    private static int[] steerCoins = { 0, 150, 300, 500, 700, 1000, 1300, 1600, 2000 };

    /// <summary>
    /// Value for each level, where level n uses entry n-1; the array length is the maximum level,
    /// so fuel tops out at level 7 with 70.
    /// </summary>
    private static float[] fuelLevels = { 40f, 45f, 50f, 55f, 60f, 65f, 70f };
    private static int[] missileLevels = { 1, 2, 3, 4, 5, 6, 7, 8 };
    private static int[] ropeLengthLevels = { 10, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30 };
    /// <summary>
    /// Values fall as the level rises; entries match ropeLengthLevels by index, and both arrays
    /// have 11 entries.
    /// </summary>
    private static float[] ropeSpeedLevels = { 0.21f, 0.19f, 0.17f, 0.15f, 0.13f, 0.11f, 0.09f, 0.07f, 0.05f, 0.03f, 0.01f };
    private static float[] steerLevels = { 2f, 2.5f, 3f, 3.5f, 4f, 4.5f, 5f, 5.5f, 6f };

    /// <summary>
    /// Working copy of the balance; consumeCoins reloads it from Prefs before each purchase.
    /// </summary>
    private int coins;
    private int fuelLevel;
    private int missileLevel;
    private int ropeLevel;
    private int steerLevel;

    private MessageBox msgFuel;
    private MessageBox msgMissile;
    private MessageBox msgRope;
    private MessageBox msgSteer;

    #endregion

    #region Lifecycle

    private void Start() {
        coins = Prefs.LoadCoins();
        fuelLevel = Prefs.LoadFuelLevel();
        // A stored 0 means no level was ever saved; it is raised to 1 and written back so Prefs
        // holds the same level this screen uses.
        if (fuelLevel == 0) {
            fuelLevel = 1;
            Prefs.SaveFuelLevel(fuelLevel);
        }
        msgFuel = new MessageBox("This will upgrade your fuel tank. You will fly for longer time without the need to refuel.");
        // Help boxes start hidden; a ? button shows each one.
        msgFuel.flag = false;
        missileLevel = Prefs.LoadMissileLevel();
        if (missileLevel == 0) {
            missileLevel = 1;
            Prefs.SaveMissileLevel(missileLevel);
        }
        msgMissile = new MessageBox("This will increase the number of missiles you can fire without reloading.");
        msgMissile.flag = false;
        ropeLevel = Prefs.LoadRopeLevel();
        if (ropeLevel == 0) {
            ropeLevel = 1;
            Prefs.SaveRopeLevel(ropeLevel);
        }
        msgRope = new MessageBox("This will increase the rescue rope length and its fold/unfold speed. This will help you when you reach high mountains.");
        msgRope.flag = false;
        steerLevel = Prefs.LoadSteerLevel();
        if (steerLevel == 0) {
            steerLevel = 1;
            Prefs.SaveSteerLevel(steerLevel);
        }
        msgSteer = new MessageBox("This will increase your climb/descend speed. You will be able to go up and down faster.");
        msgSteer.flag = false;

        // Progressbar textures are static, so they are set here before any Draw call in OnGUI.
        Progressbar.TextureBorder = TextureBlackTile;
        Progressbar.TextureRed = TextureProgressRed;
        Progressbar.TextureYellow = TextureProgressYellow;
        Progressbar.TextureGreen = TextureProgressGreen;
    }

    private void Update() {
        SceneNavigator.HandleEscape();
    }

    private void OnGUI() {
        // Copies of the button and label styles, put back at the end of the pass because the
        // shared skin is changed for this screen.
        GUIStyle btnTemp = new GUIStyle(GUI.skin.button);
        GUIStyle lblTemp = new GUIStyle(GUI.skin.label);

        MenuScreen.DrawBG(TextureBG, TextureBlackTile);
        float y = MenuScreen.DrawTitle("Upgrade", TextureUpgrade, TextureBlackTile);
        MenuScreen.Coins(TextureCoin, this);
        int backNext = MenuScreen.NavigationButtons(TextureNext, TexturePrevious);
        if (backNext == 1) {
            SceneNavigator.Next();
        } else if (backNext == -1) {
            SceneNavigator.Previous();
        }
        Rect clientRect = MenuScreen.GetClientArea();

        float side = 0.5f * clientRect.height;
        // Four square tiles of half the client height with five equal gaps: at width 1280 and
        // client height 600, side is 300 and each gap 16.
        float borderWidth = (Screen.width - 4 * side) / 5;
        float tileSide = 0.125f * clientRect.height;
        float progressWidth = tileSide;
        // Progress bars are laid out horizontally: progressHeight becomes the bar's width beside
        // the ? button, ending at the tile's right edge, and progressWidth its thickness.
        float progressHeight = side - tileSide - 5;
        float yPos = y + 5;
        GUI.skin.button.fontSize = (int)(tileSide * 0.9f);
        GUI.skin.label.fontSize = (int)(tileSide * 0.7f);
        GUI.skin.label.fontStyle = FontStyle.Bold;
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.wordWrap = false;

        string action = string.Empty;

        // Upgrade Fuel
        if (GUI.Button(new Rect(borderWidth, yPos, side, side), TextureFuel) && fuelLevel < fuelLevels.Length) {
            // The button call above runs before the level check, so the tile is still drawn at max
            // level. At fuel level 1 this costs fuelCoins[1] = 100, sets maxFuelTime to
            // fuelLevels[1] = 45 and stores level 2, which GetMaxFuelTime maps back to 45.
            if (consumeCoins(fuelCoins[fuelLevel])) {
                PlayerController.maxFuelTime = fuelLevels[fuelLevel];
                fuelLevel++;
                Prefs.SaveFuelLevel(fuelLevel);
                FacebookController.GetInstance().LogEventUpgrade("Fuel", fuelLevel);
            }
        }
        if (GUI.Button(new Rect(borderWidth, yPos + side + 5, tileSide, tileSide), "?")) {
            msgFuel.flag = true;
        }
        Progressbar.Draw(new Rect(borderWidth + tileSide + 5, yPos + side + 5, progressHeight, progressWidth), 0, fuelLevels.Length, fuelLevel);
        // At max level the label reads Max Level and the cost array is not indexed.
        action = fuelLevel < fuelLevels.Length ? fuelCoins[fuelLevel] + " coins" : "Max Level";
        GUI.Label(new Rect(borderWidth, yPos + side + 5 + tileSide + 5, side, progressWidth), action);

        // Upgrade climb/descend speed
        if (GUI.Button(new Rect(2 * borderWidth + side, yPos, side, side), TextureHandling) && steerLevel < steerLevels.Length) {
            // Same pattern as fuel: it pays steerCoins[level], applies steerLevels[level] as the
            // vertical base speed, then stores level+1.
            if (consumeCoins(steerCoins[steerLevel])) {
                PlayerController.baseSpeed.y = steerLevels[steerLevel];
                GameController.baseSpeed.y = steerLevels[steerLevel];
                steerLevel++;
                Prefs.SaveSteerLevel(steerLevel);
                FacebookController.GetInstance().LogEventUpgrade("Steer", steerLevel);
            }
        }
        if (GUI.Button(new Rect(2 * borderWidth + side, yPos + side + 5, tileSide, tileSide), "?")) {
            msgSteer.flag = true;
        }
        Progressbar.Draw(new Rect(2 * borderWidth + side + tileSide + 5, yPos + side + 5, progressHeight, progressWidth), 0, steerLevels.Length, steerLevel);
        action = steerLevel < steerLevels.Length ? steerCoins[steerLevel] + " coins" : "Max Level";
        GUI.Label(new Rect(2 * borderWidth + side, yPos + side + 5 + tileSide + 5, side, progressWidth), action);

        // Upgrade Number of missiles to shoot down
        if (GUI.Button(new Rect(3 * borderWidth + 2 * side, yPos, side, side), TextureAmmo) && missileLevel < missileLevels.Length) {
            // Bounded by missileLevels.Length; at level 8 the button still draws but buys nothing.
            if (consumeCoins(missileCoins[missileLevel])) {
                PlayerController.maxMissleCount = missileLevels[missileLevel];
                missileLevel++;
                Prefs.SaveMissileLevel(missileLevel);
                FacebookController.GetInstance().LogEventUpgrade("Missile", missileLevel);
            }
        }
        if (GUI.Button(new Rect(3 * borderWidth + 2 * side, yPos + side + 5, tileSide, tileSide), "?")) {
            msgMissile.flag = true;
        }
        Progressbar.Draw(new Rect(3 * borderWidth + 2 * side + tileSide + 5, yPos + side + 5, progressHeight, progressWidth), 0, missileLevels.Length, missileLevel);
        action = missileLevel < missileLevels.Length ? missileCoins[missileLevel] + " coins" : "Max Level";
        GUI.Label(new Rect(3 * borderWidth + 2 * side, yPos + side + 5 + tileSide + 5, side, progressWidth), action);

        // Upgrade the length and fold/unfold speed of the rope
        if (GUI.Button(new Rect(4 * borderWidth + 3 * side, yPos, side, side), TextureRope) && ropeLevel < ropeSpeedLevels.Length) {
            // Rope level is bounded by ropeSpeedLevels, whose length equals ropeLengthLevels, so
            // one purchase raises both values: going from level 3 to 4 costs 150 and gives length
            // 16 and 0.15.
            if (consumeCoins(ropeCoins[ropeLevel])) {
                RopeController.RopeSize = ropeLengthLevels[ropeLevel];
                RopeController.FoldUnfoldDeltaTime = ropeSpeedLevels[ropeLevel];
                ropeLevel++;
                Prefs.SaveRopeLevel(ropeLevel);
                FacebookController.GetInstance().LogEventUpgrade("Rope", ropeLevel);
            }
        }
        if (GUI.Button(new Rect(4 * borderWidth + 3 * side, yPos + side + 5, tileSide, tileSide), "?")) {
            msgRope.flag = true;
        }
        Progressbar.Draw(new Rect(4 * borderWidth + 3 * side + tileSide + 5, yPos + side + 5, progressHeight, progressWidth), 0, ropeSpeedLevels.Length, ropeLevel);
        action = ropeLevel < ropeSpeedLevels.Length ? ropeCoins[ropeLevel] + " coins" : "Max Level";
        GUI.Label(new Rect(4 * borderWidth + 3 * side, yPos + side + 5 + tileSide + 5, side, progressWidth), action);

        // Read once per pass, so textures and label reflect a click on the next pass.
        bool flag = Prefs.IsControlOnHUD();

        float controlsTop = 5 + side + 5 + progressWidth + 5 + tileSide + 5;
        // tileSide is reused for the control buttons as whatever client height remains below the
        // upgrade rows.
        tileSide = clientRect.height - (controlsTop + 5);
        // Joystick button is the right-most 2:1 rectangle, inset by one gap; the accelerometer
        // button sits directly to its left.
        Rect rect = new Rect(Screen.width - 2 * tileSide - borderWidth, clientRect.y + controlsTop, 2 * tileSide, tileSide);
        if (GUI.Button(rect, string.Empty)) {
            Prefs.SetIsControlOnHUD(true);
        }
        GUI.DrawTexture(rect, flag ? TextureControlsHUDOn : TextureControlsHUDOff);
        rect.x -= rect.width;
        if (GUI.Button(rect, string.Empty)) {
            Prefs.SetIsControlOnHUD(false);
        }
        GUI.DrawTexture(rect, flag ? TextureControlsAccOff : TextureControlsAccOn);
        // Label spans from the left edge to 5 px before the accelerometer button, right-aligned
        // against it.
        rect.width = rect.x - 5;
        rect.x = 0;
        GUI.skin.label.alignment = TextAnchor.MiddleRight;
        GUI.skin.label.fontSize = (int)(0.5f * tileSide);
        GUI.skin.label.fontStyle = FontStyle.Normal;
        GUI.Label(rect, "Control Type (" + (flag ? "Joystick" : "Accelerometer") + "): ");

        // Help boxes are drawn last so they appear over the tiles; each stays open until Show
        // returns true.
        if (msgFuel.flag) {
            msgFuel.flag = !msgFuel.Show();
        }
        if (msgSteer.flag) {
            msgSteer.flag = !msgSteer.Show();
        }
        if (msgMissile.flag) {
            msgMissile.flag = !msgMissile.Show();
        }
        if (msgRope.flag) {
            msgRope.flag = !msgRope.Show();
        }

        GUI.skin.button = btnTemp;
        GUI.skin.label = lblTemp;
    }

    #endregion

    /// <summary>
    /// Reads the balance from Prefs rather than the field, so the latest saved value is checked;
    /// with too few coins nothing is saved and it returns false.
    /// </summary>
    private bool consumeCoins(int amount) {
        coins = Prefs.LoadCoins();
        if (coins >= amount) {
            coins -= amount;
            Prefs.SaveCoins(coins);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same mapping as the shop: a stored 0 counts as level 1, and level n returns entry n-1.
    /// </summary>
    public static float GetMaxFuelTime() {
        int level = Prefs.LoadFuelLevel();
        if (level == 0) {
            level = 1;
        }
        return fuelLevels[level - 1];
    }

    public static int GetMaxMissileCount() {
        int level = Prefs.LoadMissileLevel();
        if (level == 0) {
            level = 1;
        }
        return missileLevels[level - 1];
    }

    /// <summary>
    /// With rope level 3 this returns 14, and GetRopeSpeed returns 0.17.
    /// </summary>
    public static int GetRopeLength() {
        int level = Prefs.LoadRopeLevel();
        if (level == 0) {
            level = 1;
        }
        return ropeLengthLevels[level - 1];
    }

    public static float GetRopeSpeed() {
        int level = Prefs.LoadRopeLevel();
        if (level == 0) {
            level = 1;
        }
        return ropeSpeedLevels[level - 1];
    }

    public static float GetSteer() {
        int level = Prefs.LoadSteerLevel();
        if (level == 0) {
            level = 1;
        }
        return steerLevels[level - 1];
    }

    /// <summary>
    /// Returns the top fuel value, 70, whatever level is stored.
    /// </summary>
    public static float MaxFuelLevel() {
        return fuelLevels[fuelLevels.Length - 1];
    }

}
