/*
 * Runs a theme picker carousel: the current theme sits in a large centre tile with its neighbours
 * in smaller side tiles, and a horizontal swipe shifts this window by one. Clicking the centre
 * tile either selects it and calls SceneNavigator.Next or, when it is locked, buys it with saved
 * coins. Start seeds availability from Prefs, OnGUI handles navigation, input, layout and purchase
 * each pass, and themeButton draws one animated tile and reports clicks. Each Theme carries its
 * tile's animation state between passes.
 */
using System;
using UnityEngine;

public class ThemesController : MonoBehaviour {
    #region Public Fields

    public Texture TextureBG;
    public Texture TextureBlackTile;
    public Texture TextureBlackTile70;
    public Texture TextureTheme;
    public Texture TextureCoin;
    public Texture TextureNext;
    public Texture TexturePrevious;
    public Texture TextureLock;

    public Theme[] Themes;

    /// <summary>
    /// Static, set to Themes[0] in Start and afterwards replaced only by an available theme.
    /// </summary>
    public static Theme SelectedTheme;

    [Serializable]
    public class Theme {
        public string Name;
        public string DisplayName;
        public Texture Preview;
        public int Price;

        public Material MountainMaterial;
        public Material SkyMaterial;
        public GameObject Objects;

        /// <summary>
        /// Current on-screen rectangle of the tile, eased toward its slot each pass so tiles slide
        /// when the window moves.
        /// </summary>
        [NonSerialized] public Rect displayRect;
        [NonSerialized] public bool isRectInited;
        [NonSerialized] public bool isAvailable;
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Window over Themes: previous and next stay exactly one below and one above current because
    /// all three move together; -1 or Themes.Length means no side tile on that side.
    /// </summary>
    private int previousThemeIndex = -1;
    private int currentThemeIndex;
    private int nextThemeIndex = 1;

    private float lastTime;
    private Vector2 touchBeganPos;
    /// <summary>
    /// True only for a touch that began inside the client area; other touches never trigger a
    /// swipe.
    /// </summary>
    private bool isMyTouch;

    #endregion

    #region Lifecycle

    private void Start() {
        SelectedTheme = Themes[0];
        // The first theme is always made available so there is a valid default selection.
        if (!Prefs.IsThemeAvailable(Themes[0].Name)) {
            Prefs.SetThemeAvailable(Themes[0].Name);
        }
        for (int i = 0; i < Themes.Length; i++) {
            Themes[i].isAvailable = Prefs.IsThemeAvailable(Themes[i].Name);
            // Makes each tile snap to its slot on first draw instead of easing in from an empty
            // rectangle.
            Themes[i].isRectInited = false;
        }
        lastTime = Time.time;
    }

    private void Update() {
        SceneNavigator.HandleEscape();
    }

    private void OnGUI() {
        // Scaled by ten because it is used directly as a Lerp factor; at 60 fps tiles close about
        // 17% of their gap per pass.
        float deltaTime = 10 * (Time.time - lastTime);
        lastTime = Time.time;

        MenuScreen.DrawBG(TextureBG, TextureBlackTile70);
        float y = MenuScreen.DrawTitle("Theme", TextureTheme, TextureBlackTile70);
        MenuScreen.Coins(TextureCoin, this);
        int backNext = MenuScreen.NavigationButtons(TextureNext, TexturePrevious);
        if (backNext == 1) {
            // Next keeps the earlier selection when the shown theme is locked.
            if (Themes[currentThemeIndex].isAvailable) {
                SelectedTheme = Themes[currentThemeIndex];
            }
            FacebookController.GetInstance().LogEventTheme(SelectedTheme.Name, SelectedTheme.DisplayName);
            SceneNavigator.Next();
        } else if (backNext == -1) {
            SceneNavigator.Previous();
        }
        Rect clientArea = MenuScreen.GetClientArea();
        Rect clientAreaOpenGL = new Rect(clientArea);
        // Touch positions start at the bottom and GUI rectangles at the top, so y is flipped: with
        // screen height 1000, y 100 and height 600, the touch-space y is 300.
        clientAreaOpenGL.y = Screen.height - clientArea.y - clientArea.height;

        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                isMyTouch = clientAreaOpenGL.Contains(Input.GetTouch(0).position);
                if (isMyTouch) {
                    touchBeganPos = Input.GetTouch(0).position;
                }
            } else if (isMyTouch) {
                if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                    isMyTouch = false;
                    float horizontal = Input.GetTouch(0).position.x - touchBeganPos.x;
                    // A swipe needs at least 15% of screen width; a leftward swipe shows the
                    // following theme and a rightward one the preceding theme, clamped at both
                    // ends.
                    float threshold = Screen.width * 0.15f;
                    if (horizontal <= -threshold) {
                        if (currentThemeIndex < Themes.Length - 1) {
                            currentThemeIndex++;
                            previousThemeIndex++;
                            nextThemeIndex++;
                        }
                    } else if (horizontal >= threshold) {
                        if (currentThemeIndex > 0) {
                            currentThemeIndex--;
                            previousThemeIndex--;
                            nextThemeIndex--;
                        }
                    }
                }
            }
        }

        // Centre tile is half the client width and 75% of its height; side tiles are half that
        // size, vertically centred, with a gap of 10% of client width.
        float width = 0.5f * clientArea.width;
        float width2 = 0.5f * width;
        float h1 = 0.75f * clientArea.height;
        float h2 = 0.5f * h1;
        float x1 = 0.5f * (clientArea.width - width) + clientArea.x;
        float x2 = 0.1f * clientArea.width;
        float y1 = 0.5f * (clientArea.height - h1) + clientArea.y;
        float y2 = 0.5f * (clientArea.height - h2) + clientArea.y;

        // Side tiles are drawn before the centre one so the centre tile is drawn over them; their
        // click results are ignored.
        if (previousThemeIndex >= 0) {
            Rect rect2 = new Rect(x1 - x2 - width2, y2, width2, h2);
            if (!Themes[previousThemeIndex].isRectInited) {
                Themes[previousThemeIndex].displayRect = new Rect(rect2);
                Themes[previousThemeIndex].isRectInited = true;
            }
            themeButton(rect2, previousThemeIndex, deltaTime);
        }

        if (nextThemeIndex < Themes.Length) {
            Rect rect2 = new Rect(x1 + width + x2, y2, width2, h2);
            if (!Themes[nextThemeIndex].isRectInited) {
                Themes[nextThemeIndex].displayRect = new Rect(rect2);
                Themes[nextThemeIndex].isRectInited = true;
            }
            themeButton(rect2, nextThemeIndex, deltaTime);
        }

        Rect rect = new Rect(x1, y1, width, h1);
        if (!Themes[currentThemeIndex].isRectInited) {
            Themes[currentThemeIndex].displayRect = new Rect(rect);
            Themes[currentThemeIndex].isRectInited = true;
        }
        // Clicking an available theme selects it and moves on; clicking a locked one only buys it
        // if coins suffice, so a second click is needed to select it.
        if (themeButton(rect, currentThemeIndex, deltaTime)) {
            Theme theme = Themes[currentThemeIndex];
            if (theme.isAvailable) {
                SelectedTheme = theme;
                FacebookController.GetInstance().LogEventTheme(SelectedTheme.Name, SelectedTheme.DisplayName);
                SceneNavigator.Next();
            } else {
                int coins = Prefs.LoadCoins();
                if (coins >= theme.Price) {
                    coins -= theme.Price;
                    Prefs.SaveCoins(coins);
                    Prefs.SetThemeAvailable(theme.Name);
                    theme.isAvailable = true;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Eases the tile's displayRect toward pos by deltaTime, draws an empty button with the preview
    /// inset 5 px inside it, and returns whether that button was clicked this pass.
    /// </summary>
    private bool themeButton(Rect pos, int themeIndex, float deltaTime) {
        // Copy of the label style, restored at the end because the shared label skin is changed
        // below.
        GUIStyle skin = new GUIStyle(GUI.skin.label);

        Theme theme = Themes[themeIndex];
        theme.displayRect.x = Mathf.Lerp(theme.displayRect.x, pos.x, deltaTime);
        theme.displayRect.y = Mathf.Lerp(theme.displayRect.y, pos.y, deltaTime);
        theme.displayRect.width = Mathf.Lerp(theme.displayRect.width, pos.width, deltaTime);
        theme.displayRect.height = Mathf.Lerp(theme.displayRect.height, pos.height, deltaTime);

        bool result = GUI.Button(theme.displayRect, string.Empty);
        GUI.DrawTexture(new Rect(theme.displayRect.x + 5, theme.displayRect.y + 5, theme.displayRect.width - 10, theme.displayRect.height - 10), theme.Preview);

        float titleHeight = 0.2f * theme.displayRect.height;
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.fontSize = (int)(0.7f * titleHeight);
        if (!theme.isAvailable) {
            GUI.DrawTexture(theme.displayRect, TextureBlackTile);
            // Lock icon is a square of half the tile height, centred in the tile.
            float w = 0.5f * theme.displayRect.height;
            float x = theme.displayRect.x + 0.5f * (theme.displayRect.width - w);
            float y = theme.displayRect.y + 0.5f * (theme.displayRect.height - w);
            GUI.DrawTexture(new Rect(x, y, w, w), TextureLock);

            // Price strip fills the bottom fifth of the tile.
            Rect price = new Rect(theme.displayRect.x, theme.displayRect.y + theme.displayRect.height - titleHeight, theme.displayRect.width, titleHeight);
            GUI.DrawTexture(price, TextureBlackTile);
            GUI.Label(price, theme.Price + " Coins");
        }
        // Name strip sits in the second fifth from the top, for locked and unlocked themes alike.
        Rect rect = new Rect(theme.displayRect.x, theme.displayRect.y + titleHeight, theme.displayRect.width, titleHeight);
        GUI.DrawTexture(rect, TextureBlackTile);
        GUI.Label(rect, theme.DisplayName);

        GUI.skin.label = skin;

        return result;
    }

}
