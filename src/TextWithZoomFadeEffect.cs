/*
 * Shows a line of IMGUI text with a dark drop shadow. Its height grows toward an end rectangle
 * while it fades, and then it destroys its own component. A constructor adds the component to a
 * GameObject and sets its rectangles. Start resets the clock and opacity, and each OnGUI pass
 * draws and then steps height and alpha. Only h changes; x, y and w keep their start values.
 */
using UnityEngine;

internal class TextWithZoomFadeEffect : MonoBehaviour {
    #region Public Fields

    public string text;
    public Color color;

    public Rect start;
    public Rect end;
    public float x;
    public float y;
    public float w;
    public float h;
    public float speed;
    public bool isRandomPos;

    #endregion

    #region Private Fields

    private float lastTime;
    private float a;

    #endregion

    /// <summary>
    /// Settings are written to the component added to parent, not to the object this constructor
    /// creates.
    /// </summary>
    public TextWithZoomFadeEffect(GameObject parent, string text, Color color, Rect start, Rect end) {
        TextWithZoomFadeEffect instance = parent.AddComponent<TextWithZoomFadeEffect>();

        instance.text = text;
        instance.color = color;
        instance.start = start;
        instance.end = end;
        instance.x = start.x;
        instance.y = start.y;
        instance.w = start.width;
        instance.h = start.height;
        instance.isRandomPos = false;
        instance.speed = 5f;
    }

    public TextWithZoomFadeEffect(GameObject parent, string text, bool isRandomPos, float speed) {
        TextWithZoomFadeEffect instance = parent.AddComponent<TextWithZoomFadeEffect>();

        instance.text = text;
        instance.color = Color.white;
        instance.isRandomPos = isRandomPos;
        if (isRandomPos) {
            // Random start shifts x up to a quarter of the screen width either way and puts the
            // vertical centre between 25% and 75% of screen height.
            instance.start = new Rect(Random.Range(-0.25f, 0.25f) * Screen.width, Random.Range(0.25f, 0.75f) * Screen.height, Screen.width, 0.1f * Screen.height);
        } else {
            instance.start = new Rect(0, 0.5f * Screen.height, Screen.width, 0.1f * Screen.height);
        }

        instance.end = new Rect(0, Screen.height * 0.5f, Screen.width, 0.3f * Screen.height);
        instance.x = instance.start.x;
        instance.y = instance.start.y;
        instance.w = instance.start.width;
        instance.h = instance.start.height;
        instance.speed = speed;
    }

    #region Lifecycle

    private void Start() {
        lastTime = Time.time;
        a = 1;
    }

    private void OnGUI() {
        GUIStyle style = new GUIStyle(GUI.skin.label);
        // OnGUI can run several times per frame while Time.time only changes between frames, so
        // later calls in a frame get zero and leave the animation unchanged.
        float deltaTime = Time.time - lastTime;
        lastTime = Time.time;

        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.fontStyle = FontStyle.Bold;
        GUI.skin.label.fontSize = (int) (h * 0.7f);

        // Shadow pass is black at half the text alpha, offset 2 px left and 2 px down.
        GUI.skin.label.normal.textColor = new Color(0, 0, 0, 0.5f * a);
        GUI.Label(new Rect(x - 2, y - 0.5f * h + 2, w, h), text);

        GUI.skin.label.normal.textColor = new Color(color.r, color.g, color.b, a);
        GUI.Label(new Rect(x, y - 0.5f * h, w, h), text);

        // Eases h by a fraction deltaTime*speed of the remaining gap, about 8% per frame at speed
        // 5 and 60 fps; alpha fades far more slowly.
        h = Mathf.Lerp(h, end.height, deltaTime * speed);
        a = Mathf.Lerp(a, 0, deltaTime * 0.35f);

        GUI.skin.label = style;

        // Ends the effect once h is within 0.1 of the target height.
        if (Mathf.Abs(h - end.height) < 0.1f) {
            Destroy(this);
        }
    }

    #endregion

}
