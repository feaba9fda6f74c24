/*
 * Turns touches or device tilt into a movement vector and one-frame fire and rope flags. Update
 * must run each frame before GetAxes, IsFire and IsRope are read. DrawHUDControls, called in the
 * IMGUI pass, paints the pad and buttons from the state Update left. In HUD mode an on-screen pad
 * and buttons drive input; otherwise the Accelerometer gives the axes and the first touch either
 * taps or holds.
 */
using UnityEngine;

public class Controls
{   
	
	/// <summary>
	/// Serves both as the tap-versus-hold threshold in seconds for tilt mode and as the pad's size
	/// as a fraction of screen width.
	/// </summary>
	private const float TOUCH_TIMER = 0.2f;
	
	// Textures
	public Texture TextureFireOn;
	public Texture TextureFireOff;
	public Texture TextureRopeOn;
	public Texture TextureRopeOff;
	public Texture TextureNav;
	public Texture TextureNavBG;
	
	public Accelerometer accelerometer;
	public bool isControlOnHUD=true;
	
	private Vector3 axes = Vector3.zero;
	private Vector2 navPos = Vector2.zero;
	private Vector2 navPosTo = Vector2.zero;
	
	private bool isFire;
	private bool isRope;
	private float touchTimer;
	/// <summary>
	/// Shared by the HUD rope button and the tilt-mode hold, and it picks the rope texture.
	/// </summary>
	private bool isMyTouch;
	private bool isFireTouch;
	private bool isNavTouch;
	
	private Vector2 lastTouchPosition = Vector2.zero;
	
	public Controls()
	{
		isControlOnHUD = Prefs.IsControlOnHUD();
		
	    accelerometer=new Accelerometer();
	    accelerometer.Init();
	}
	

	public void Init()
	{
		accelerometer.Init();
	}

	
	public void SetControlType(bool isOnHUD)
	{
		isControlOnHUD=isOnHUD;
	}
	
	// Get control regions
	
	private Rect getNavBounds()
	{
	    // GUI rectangle with a top-left origin: on a 1000x600 screen, size is 200 and the pad sits
	    // at (50, 350).
	    float size=Screen.width * TOUCH_TIMER;
		float x=50f;
		float y=Screen.height - size - 50f;
		return new Rect(x,y,size,size);
	}
	
	private int getTouchInNavBounds()
	{
		Rect navBounds = getNavBounds();
		// The hit area grows to three times the pad around it. Then y is flipped, because touch
		// positions count from the screen bottom.
		navBounds.x-=navBounds.width;
		navBounds.width+=navBounds.width + navBounds.width;
		navBounds.y-=navBounds.height;
		navBounds.height+=navBounds.height + navBounds.height;
		navBounds.y = Screen.height - navBounds.y - navBounds.height;
		for (int i=0; i<Input.touchCount; i++)
		{
			Vector2 pt = Input.GetTouch(i).position;
			if (navBounds.Contains(pt))
				return i;
		}
		return -1;
	}

	private Rect getRopeBounds()
	{
		float size=Screen.width * 0.09f;
		float x=Screen.width - size - 20f;
		float y=Screen.height - size - 20f;
		return new Rect(x,y,size,size);
	}
	
	private int getTouchInRopeBounds()
	{
		Rect ropeBounds = getRopeBounds();
		// Flips to touch coordinates: with height 600 and size 90, GUI y 490 becomes 20.
		ropeBounds.y = Screen.height - ropeBounds.y - ropeBounds.height;
		
		for (int i=0; i<Input.touchCount; i++)
		{
			Vector2 pt = Input.GetTouch(i).position;
			if (ropeBounds.Contains(pt))
				return i;
		}
		return -1;
	}
	
	private Rect getFireBounds()
	{
		Rect bounds = new Rect(getRopeBounds());
		bounds.x -= bounds.width + 10f;
		return bounds;		
	}
	
	private int getTouchInFireBounds()
	{
		Rect fireBounds = getFireBounds();
		fireBounds.y = Screen.height - fireBounds.y - fireBounds.height;
		
		for (int i=0; i<Input.touchCount; i++)
		{
			Vector2 pt = Input.GetTouch(i).position;
			if (fireBounds.Contains(pt))
				return i;
		}
		return -1;
	}
	
	
	
	public void DrawHUDControls()
	{
		if (!isControlOnHUD)
		    return;
		
		// Draw navigation pad
		Rect bounds = getNavBounds();
		GUI.DrawTexture(bounds, TextureNavBG);
		
		float size=1.0f * bounds.width;
		float x = 0.5f * (bounds.width - size);
		float xPos = bounds.x + x + navPos.x;
		float yPos = bounds.y + x + navPos.y;
		GUI.DrawTexture(new Rect(xPos, yPos, size, size), TextureNav);
		
		// Draw buttons
		if (isMyTouch)
		{		    
		    GUI.DrawTexture(getRopeBounds(), TextureRopeOn);
		}
		else 
		{
		    GUI.DrawTexture(getRopeBounds(), TextureRopeOff);
		}	
		
		
		if (isFireTouch)
		{			
		    GUI.DrawTexture(getFireBounds(), TextureFireOn);
		}	
		else
		{	
		    GUI.DrawTexture(getFireBounds(), TextureFireOff);
		}	
	}

	public void Update()
	{
		
		// Both flags are cleared first, so each stays true for at most one frame.
		isFire=false;
		isRope=false;
		
		if (isControlOnHUD)
		{
		
			// Get for navigation pad
			float size=0.5f * getNavBounds().width;
			int touch = getTouchInNavBounds();
			if (touch>-1)
			{
				Touch trackTouch = Input.GetTouch(touch);
				if (trackTouch.phase==TouchPhase.Began)
				{
					isNavTouch=true;
					lastTouchPosition = trackTouch.position;
				}
				else if (isNavTouch && trackTouch.phase==TouchPhase.Stationary)
				{
					lastTouchPosition = trackTouch.position;
				}
				else if (isNavTouch && trackTouch.phase==TouchPhase.Moved)
				{
					// The delta is taken from the position stored at the last frame. Y is
					// subtracted because touch y grows upward while GUI y grows downward.
					Vector2 dPos = trackTouch.position - lastTouchPosition;
					lastTouchPosition = trackTouch.position;
					navPosTo.x += dPos.x;
					if (navPosTo.x < -size)
						navPosTo.x=-size;
					else if (navPosTo.x > size) 
						navPosTo.x=size;
					navPosTo.y-=dPos.y;
					if (navPosTo.y < -size)
						navPosTo.y=-size;
					else if (navPosTo.y > size) 
						navPosTo.y=size;
					
					// To radius
					if (navPosTo.magnitude>size)
					{
						navPosTo = size*navPosTo / navPosTo.magnitude;
					}
					
				}
				else if (isNavTouch && trackTouch.phase==TouchPhase.Ended)
				{
					isNavTouch=false;
					navPosTo = Vector2.zero;
				}
			}
			
			// Eases the knob toward the target at rate deltaTime*5. The result then becomes axes:
			// x spans -1 to 1, while y is flipped and spans only -0.25 to 0.25.
			navPos = Vector2.Lerp(navPos, navPosTo, Time.deltaTime*5);
			axes = new Vector3(navPos.x/size, (-0.25f*navPos.y/size));
			
			// Check if game pad buttons were pressed
			touch = getTouchInFireBounds();
			if (touch>-1)
			{
				Touch trackTouch = Input.GetTouch(touch);
				if (trackTouch.phase==TouchPhase.Began)
				{
					isFireTouch=true;
				}
				else if (isFireTouch && trackTouch.phase==TouchPhase.Ended)
				{
					isFireTouch=false;
					isFire=true;
				}
			}
			
			touch = getTouchInRopeBounds();
			if (touch>-1)
			{
				Touch trackTouch = Input.GetTouch(touch);
				if (trackTouch.phase==TouchPhase.Began)
				{
					isMyTouch=true;
				}
				else if (isMyTouch && trackTouch.phase==TouchPhase.Ended)
				{
					isMyTouch=false;
				}
				isRope=isMyTouch;
			}
			
		}
		else
		{
			axes = accelerometer.GetAcceleration();
		
			if (Input.touchCount > 0 )
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					touchTimer = TOUCH_TIMER;
					isMyTouch = true;
				}
				else 
				{
				    if(isMyTouch)
				    {
					    if (Input.GetTouch (0).phase == TouchPhase.Ended)
					    {
					  	    // Released before TOUCH_TIMER ran out, so it counts as a tap and
					  	    // fires.
					  	    if (touchTimer > 0)
						    {
						  	    isFire = true;
						    }
					  	    isMyTouch = false;		
					    }
					}
				}
				// The timer counts down only while a touch is on screen. Past zero, a held touch
				// reports rope every frame and gives no fire on release.
				touchTimer-=Time.deltaTime;
				
				if (isMyTouch && touchTimer <= 0)
				{
					isRope = true;
				}
			}
		}
	}

	public Vector3 GetAxes ()
	{
		return axes;
	}
	
	public bool IsFire()
	{
		return isFire;
	}
	
	public bool IsRope ()
	{
		return isRope;
	}

}
