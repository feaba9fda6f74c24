/*
 * Immediate-mode picture-and-text drop-down list, with scroll position measured in rows. View must
 * be called from OnGUI every frame. It draws the selected item on a button and, while the list is
 * open, a modal window whose function draws the scrollable rows. Show opens the list and stores a
 * callback that receives the chosen index. Both drawing methods restyle the shared GUI skin and
 * restore it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ComboBox
{
	private List<GUIContent> items;
	private Rect pos;
	private Rect boxPos;
	private Vector2 scrollposition = Vector2.zero;
	private bool isOpened;	
	public int SelectionIndex;
	private GUI.WindowFunction selectionDelegate;

	private	bool	isMyTouch;

	public ComboBox()
	{
	}
	public void Show(GUI.WindowFunction selectionDelegate)
	{
		isOpened = true;
		scrollposition = Vector2.zero;
		this.selectionDelegate = selectionDelegate;
	}
	public void View(Rect pos, Rect boxPos, List<GUIContent> items, bool isDropDown = true)
	{
		this.pos = pos;
		this.boxPos = boxPos;
		this.items = items;
		float iHeight = pos.height;
		float bWidth = boxPos.width;
		// Copies of the skin styles are saved so the changed fonts can be put back at the end.
		// Font size is 60% of row height, so a 40-pixel row gets 24.
		GUIStyle savedButtonStyle = new GUIStyle(GUI.skin.button);
		GUIStyle savedLabelStyle = new GUIStyle(GUI.skin.label);
		GUI.skin.button.fontSize = (int)(pos.height * 0.6);
		GUI.skin.button.alignment = TextAnchor.MiddleLeft;
		GUI.skin.button.fontStyle = FontStyle.Normal;
		GUI.skin.label.fontSize = (int)(pos.height * 0.6);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.fontStyle = FontStyle.Normal;
		GUI.skin.label.wordWrap = false;
		if(isDropDown)
		{
			if (GUI.Button (pos, string.Empty))
			{
				if(isOpened)
					isOpened = false;
				else
				{
					isOpened = true;
					scrollposition = Vector2.zero;
					// The list opens with the selected row at the top, since scroll position is
					// counted in rows.
					scrollposition.y = SelectionIndex;
				}
			}
			float bSize = pos.height;
			// Image width keeps its aspect ratio at the button's height: a 64×32 image on a
			// 40-high button becomes 80 wide, drawn 5 pixels in. SelectionIndex must be valid and
			// its image non-null here.
			float iSize = pos.height * items[SelectionIndex].image.width/items[SelectionIndex].image.height ;
			GUI.DrawTexture(new Rect(pos.x+5, pos.y+5, iSize-10, bSize-10), items[SelectionIndex].image);
			GUI.Label(new Rect(pos.x + iSize, pos.y, pos.width - iSize, bSize), items[SelectionIndex].text);
		}
		if(isOpened)
		{
			// The window height shrinks to fit all rows: 5 rows of 40 inside a 300-high box give
			// 200.
			GUI.ModalWindow(items.GetHashCode(), new Rect(boxPos.x, boxPos.y, bWidth, Mathf.Min(boxPos.height, iHeight * items.Count)), boxWindowFunction, string.Empty);
			if(Input.GetKeyDown(KeyCode.Escape))
				isOpened = false;
		}
		GUI.skin.button =	savedButtonStyle;
		GUI.skin.label = savedLabelStyle;
	}
	void	boxWindowFunction(int windowId)
	{
		float iHeight = pos.height;
		// Rows are narrowed by the scrollbar's fixed width, and the scrollbar sits in that strip
		// at the right.
		float bWidth = boxPos.width - GUI.skin.verticalScrollbar.fixedWidth;
		float groupWidth = boxPos.width;
		float tHeight = iHeight*items.Count;
		float boxOriginalWidth = boxPos.width;
		float boxOriginalHeight = Mathf.Min(boxPos.height, tHeight);
		GUIStyle savedButtonStyle = new GUIStyle(GUI.skin.button);
		GUIStyle savedLabelStyle = new GUIStyle(GUI.skin.label);
		GUI.skin.button.fontSize = (int)(iHeight * 0.7);
		GUI.skin.button.alignment = TextAnchor.MiddleLeft;
		GUI.skin.button.fontStyle = FontStyle.Normal;
		GUI.skin.label.fontSize = (int)(pos.height * 0.7);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.skin.label.fontStyle = FontStyle.Normal;
		GUI.skin.label.wordWrap = false;
		// step reduces each axis to -1, 0 or 1. The wheel therefore scrolls 8 rows per second and
		// the keys 4, whatever the axis magnitude.
		scrollposition.y -= step(Input.GetAxis("Mouse ScrollWheel")) * 8f * Time.deltaTime;
		scrollposition.y -= step(Input.GetAxis("Vertical")) * 4f * Time.deltaTime;
		if(Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Began)
			{
				// Touch y counts from the bottom while GUI rects count from the top, so the box is
				// flipped before testing. A touch that begins outside the box closes the list.
				isMyTouch = (new Rect(boxPos.x, Screen.height - boxOriginalHeight - boxPos.y, boxOriginalWidth, boxOriginalHeight)).Contains(touch.position);
				isOpened = isMyTouch;
			}
			else if(isMyTouch && touch.phase == TouchPhase.Moved)
			{
				scrollposition.y += touch.deltaPosition.y * Time.deltaTime;
			}
			else if(isMyTouch && touch.phase == TouchPhase.Ended)
			{
				isMyTouch = false;
			}
		}
		// With size 1 and maximum (total − visible)/row + 1, the value is the top row's index. For
		// example, 10 rows of 40 in a 200-high box allow 0 to 5.
		scrollposition.y = GUI.VerticalScrollbar(new Rect(bWidth, 0, GUI.skin.verticalScrollbar.fixedWidth, boxOriginalHeight), scrollposition.y, 1f, 0f, (tHeight - boxOriginalHeight)/iHeight + 1);
		// The group is shifted up by scroll rows times row height, so row i lands at offset i ×
		// row height minus that shift.
		GUI.BeginGroup(new Rect(0, -scrollposition.y*iHeight, groupWidth, tHeight));
		float offset = 0;
		for(int i=0; i<items.Count; ++i)
		{
			if(GUI.Button(new Rect(0, offset, bWidth, iHeight), string.Empty))
			{
				SelectionIndex = i;
				if(null != selectionDelegate)
					selectionDelegate.Invoke(i);
				isOpened = false;
			}
			float bSize = iHeight;
			float iSize = 2 * bSize;
			try
			{
				// If reading the image throws, the width stays at twice the row height.
				iSize = iHeight * items[i].image.width/items[i].image.height ;
			}
			catch(Exception)
			{}
			GUI.DrawTexture(new Rect(5, offset + 5, iSize-10, bSize-10), items[i].image);
			GUI.Label(new Rect(iSize, offset, bWidth - iSize, bSize), items[i].text);
			offset += iHeight;
		}
		GUI.EndGroup();
		GUI.skin.button =	savedButtonStyle;
		GUI.skin.label = savedLabelStyle;
	}
	private float step(float axisValue)
	{
		// Any nonzero input becomes its sign and zero stays zero.
		return Mathf.Abs(axisValue) > 0f ? Mathf.Sign(axisValue) : 0f;
	}
}
