/*
 * Modal dialog with an Ok button, centred on screen and drawn by calling Show on each GUI pass;
 * the public flag lets callers record whether it should still be drawn.
 */
using UnityEngine;

public class MessageBox {

	public string Text;
	private bool isDismissed;
	private bool isDismissed2;
	public bool flag;

	public MessageBox() {
		this.Text = string.Empty;
		this.isDismissed = false;
		this.isDismissed2 = false;
	}

	public MessageBox(string text) {
		this.Text = text;
		this.isDismissed = false;
		this.isDismissed2 = false;
	}

	/// <summary>
	/// After Ok is pressed, the next call returns true and the call after that resets both flags
	/// and returns false. Callers using flag = !Show() therefore stop drawing the box, and it
	/// appears again when raised.
	/// </summary>
	public bool Show() {
		if(!isDismissed) {
			float boxWidth = Screen.width*0.75f;
			float boxHeight = Screen.height*0.5f;

			// The window id comes from the text, so different messages get different ids.
			GUI.ModalWindow(Text.GetHashCode(), new Rect((Screen.width - boxWidth)/2, (Screen.height - boxHeight)/2, boxWidth, boxHeight), boxWindowFunction, string.Empty);
		} else if(!isDismissed2) {
			isDismissed2 = true;
		} else {
			isDismissed = false;
			isDismissed2 = false;
		}
		return isDismissed;
	}

	private void boxWindowFunction(int windowId) {
		float boxWidth = Screen.width*0.75f;
		float boxHeight = Screen.height*0.5f;

		int fontSizeBox = GUI.skin.box.fontSize;
		GUI.skin.box.fontSize = 40;
		GUI.skin.box.wordWrap = true;
		int fontSizeButton = GUI.skin.button.fontSize;
		GUI.skin.button.fontSize = 40;

		GUI.Box(new Rect(0, 0, boxWidth, boxHeight), Text);
		
		float btnWidth = 110;
		float btnHeight = 70;

		if(GUI.Button(new Rect((boxWidth - btnWidth)/2, (boxHeight + boxHeight)/2 - btnHeight - 5, btnWidth, btnHeight), "Ok")) {
			isDismissed = true;
		}

		GUI.skin.box.fontSize = fontSizeBox;
		GUI.skin.button.fontSize = fontSizeButton;
	}
}
