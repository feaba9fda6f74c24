/*
 * Holds one friend's data and draws it as an IMGUI row: a square picture on the left, with the
 * name above the score on the right.
 */
using UnityEngine;

public class FBFriend 
{
	public string Name;
	public string Id; 
	public Texture2D Picture;
	public int Score;
	
	public void Draw(Rect pos)
	{
		
		// The shared label skin is changed below, so its settings are saved here and restored at
		// the end.
		int fontSize = GUI.skin.label.fontSize;
		TextAnchor alignment = GUI.skin.label.alignment;
		FontStyle style = GUI.skin.label.fontStyle;
		
		GUI.DrawTexture(new Rect(pos.x,pos.y,pos.height,pos.height), Picture);
		
		// For example, a 50-pixel row gives a 20-point name and a 10-point score.
		GUI.skin.label.fontSize = (int)(pos.height/2.5);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		GUI.Label(new Rect(pos.x+pos.height+5f, pos.y, pos.width-pos.height-5f, pos.height/2f), Name);
		GUI.skin.label.fontSize-=10;
		GUI.Label(new Rect(pos.x+pos.height+5f, pos.y+pos.height/2f, pos.width-pos.height-5f, pos.height/2f), "Score: "+Score);
		GUI.skin.label.fontSize = fontSize;
		GUI.skin.label.alignment = alignment;
		GUI.skin.label.fontStyle = style;
			
	}
}
