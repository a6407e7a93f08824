/*
 * Turns the pointer (first touch, else the mouse) into press, release, tap and four-way swipe
 * events, plus position queries, through one lazily created shared instance. Update must run once
 * per frame: it advances a frame counter, samples the pointer and steps a press/hold/release state
 * machine that calls HandleInputEvent for each gesture. Handlers sit in a singly linked list whose
 * removed nodes are pooled, and each only hears touches begun after the frame it was added.
 */
using UnityEngine;

public class InputManager
{
    /// <summary>
    /// Fraction of screen width (horizontal) or height (vertical) the pointer may travel from the
    /// press point before it counts as a swipe; on a 1920-pixel-wide screen that is 288 pixels.
    /// </summary>
    public const float kMaxNonSwipeDist = 0.15f;
	
	public enum InputEventType
	{
		PRESSED,
		RELEASED,
		TAPPED,
		SWIPEDLEFT,
		SWIPEDRIGHT,
		SWIPEDUP,
		SWIPEDDOWN
	}
	
	public delegate void InputEventHandlerDelegate(Vector2 pos);
	
	public class InputEventHandler
	{
		public InputEventType mType;
		public InputEventHandlerDelegate mDelegate;
		/// <summary>
		/// First frame whose touch may reach this handler; HandleInputEvent compares it to the
		/// frame the current touch began.
		/// </summary>
		public int mFrame = -1;
		public InputEventHandler mNext;
	}
	
	private static InputManager s_Instance;
	
	private bool mTouchActive;
	/// <summary>
	/// Set once any swipe fires for the current touch; it blocks further swipes and the tap on
	/// release.
	/// </summary>
	private bool mSwipHandled;
	private Vector2 mInputPos;
	private Vector3 mTouchedActivatedPos;
	private Vector2 mLastInputPos;
	private InputEventHandler mEventHandlers;
	private InputEventHandler mUnusedEventHandlers;
	
	private int mFrame = -1;
	private int mTouchActiveFrame = -1;
	
	public static InputManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new InputManager();
            }
            return s_Instance;
        }
    }
	
	public bool Initialize ()
    {
        mFrame = 0;
	    return true;
    }

    // Update is called once per frame
    public void Update (float dTime) 
    {
        mFrame++;
        mLastInputPos = mInputPos;
        mInputPos = GetInputPos();

        bool inputIsDown = IsTouchOrMouseActive();
        float swipeXDist = Screen.width * kMaxNonSwipeDist;
        float swipeYDist = Screen.height * kMaxNonSwipeDist;

        // TAP START
        if (inputIsDown && !mTouchActive)
        {
            // Syncing the last position makes GetAxisDelta zero on the press frame instead of
            // jumping from where the previous touch ended.
            mLastInputPos = mInputPos;
            mTouchedActivatedPos = mInputPos;
            mTouchActive = true;
            mSwipHandled = false;
            mTouchActiveFrame = mFrame;

            HandleInputEvent(InputEventType.PRESSED, mTouchedActivatedPos);
        }
        // TAP STOP
        else if (!inputIsDown && mTouchActive)
        {
            HandleInputEvent(InputEventType.RELEASED, mInputPos);
            // Release re-checks the thresholds to catch a swipe crossed only in the last movement;
            // axes are tested separately, so a diagonal drag can fire two swipes.
            if (!mSwipHandled)
            {
                if (mInputPos.x - mTouchedActivatedPos.x > swipeXDist)
                {
                    HandleInputEvent(InputEventType.SWIPEDRIGHT, mTouchedActivatedPos);
                    mSwipHandled = true;
                }
                else if (mInputPos.x - mTouchedActivatedPos.x < -swipeXDist) 
                {
                    HandleInputEvent(InputEventType.SWIPEDLEFT, mTouchedActivatedPos);
                    mSwipHandled = true;
                }
                if (mInputPos.y - mTouchedActivatedPos.y > swipeYDist)
                {
                    HandleInputEvent(InputEventType.SWIPEDUP, mTouchedActivatedPos);
                    mSwipHandled = true;
                }
                else if (mInputPos.y - mTouchedActivatedPos.y < -swipeYDist) 
                {
                    HandleInputEvent(InputEventType.SWIPEDDOWN, mTouchedActivatedPos);
                    mSwipHandled = true;
                }
            }
            // A release with no swipe during the whole touch is a tap, reported at the press
            // point.
            if (!mSwipHandled)
            {
                HandleInputEvent(InputEventType.TAPPED, mTouchedActivatedPos);
            }

            mTouchActive = false;
        }
        // IS ACTIVE
        else if (inputIsDown && !mSwipHandled)
        {
            if (mInputPos.x - mTouchedActivatedPos.x > swipeXDist)
            {
                HandleInputEvent(InputEventType.SWIPEDRIGHT, mTouchedActivatedPos);
                mSwipHandled = true;
            }
            else if (mInputPos.x - mTouchedActivatedPos.x < -swipeXDist) 
            {
                HandleInputEvent(InputEventType.SWIPEDLEFT, mTouchedActivatedPos);
                mSwipHandled = true;
            }
            if (mInputPos.y - mTouchedActivatedPos.y > swipeYDist)
            {
                HandleInputEvent(InputEventType.SWIPEDUP, mTouchedActivatedPos);
                mSwipHandled = true;
            }
            else if (mInputPos.y - mTouchedActivatedPos.y < -swipeYDist) 
            {
                HandleInputEvent(InputEventType.SWIPEDDOWN, mTouchedActivatedPos);
                mSwipHandled = true;
            }
        }
	}
	
	public Vector2 GetAccel() {
		if (Input.mousePresent)
        {
            // With a mouse, the pointer's offset from screen centre stands in for tilt, scaled to
            // -1..1 per axis: three quarters across gives x = (0.75 - 0.5) * 2 = 0.5.
            float x = Input.mousePosition.x / Screen.width - 0.5f;
            x *= 2.0f;
            float y = Input.mousePosition.y / Screen.height - 0.5f;
            y *= 2.0f;
            return new Vector2(x, y);
        }
        return new Vector2(Input.acceleration.x, Input.acceleration.y);
	}
	
	public Vector2 GetAxisDelta()
	{
		if (mTouchActive)
		{
			return mInputPos - mLastInputPos;
		}
		
		return Vector2.zero;
	}
	
	public Vector3 GetPressedLocation()
	{
		if (mTouchActive)
		{
			return mTouchedActivatedPos;
		}
		return Vector2.zero;
	}
	
	public Vector3 GetAxisDeltaSincePressed()
	{
		if (mTouchActive)
		{
			return new Vector2(mInputPos.x - mTouchedActivatedPos.x, mInputPos.y - mTouchedActivatedPos.y);
		}
		
		return Vector2.zero;
	}
	
	public bool IsTouchActive()
	{
		return mTouchActive;
	}
	
	public void AddEventHandler(InputEventType type, InputEventHandlerDelegate handlerDelegate)
	{
		InputEventHandler handler = null;
		
		if (mUnusedEventHandlers != null)
		{
			handler = mUnusedEventHandlers;
			mUnusedEventHandlers = mUnusedEventHandlers.mNext;
		}
		else
		{
			handler = new InputEventHandler();
		}
		
		// Stamping the next frame keeps a handler added mid-touch or inside a callback off that
		// touch: added in frame 10 it gets 11, so a touch begun at frame 8 skips it.
		handler.mFrame = mFrame + 1;
		handler.mDelegate = handlerDelegate;
		handler.mType = type;
		
		// Pushing at the head means newer handlers run before older ones.
		handler.mNext = mEventHandlers;
		mEventHandlers = handler;
	}
	
	public void RemoveEventHandler(InputEventHandlerDelegate handlerDelegate)
	{
		InputEventHandler current = mEventHandlers;
		InputEventHandler previous = mEventHandlers;
		while(current != null)
		{
			// Only the first matching node is unlinked; a delegate added twice needs two removals.
			if(current.mDelegate == handlerDelegate)
			{
				if (current == previous)
                {
                    mEventHandlers = mEventHandlers.mNext;
                }
                else
                {
                    previous.mNext = current.mNext;
                }
				
				current.mNext = mUnusedEventHandlers;
				mUnusedEventHandlers = current;
				return;
			}
			previous = current;
			current = current.mNext;
		}
	}
	
	private Vector2 GetInputPos()
	{
        Touch[] tTouches = Input.touches;
        if (tTouches != null && tTouches.Length > 0)
		{
			return Input.GetTouch(0).position;
		}
		
		return	new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
	
	private bool IsTouchOrMouseActive()
	{
		bool isActive = false;
		if (Input.GetMouseButton(0))
		{
			isActive = true;
		}
		Touch[] tTouches = Input.touches;
        if (tTouches != null && tTouches.Length > 0)
		{
			// Ended or Canceled touches count as up, which drives the release branch of Update.
			if (Input.GetTouch(0).phase == TouchPhase.Began ||
				Input.GetTouch(0).phase == TouchPhase.Moved ||
				Input.GetTouch(0).phase == TouchPhase.Stationary)
			{
				isActive = true;
			}
		}
		return isActive;
	}
	
	private void HandleInputEvent(InputEventType type, Vector2 pos)
	{
		InputEventHandler handler = mEventHandlers;
		while(handler != null)
		{
			// The next node is read first, as a callback may remove its own handler.
			InputEventHandler next = handler.mNext;
			if (handler.mType == type)
			{
				// The touch's start frame is used, not the current one, so release and tap also
				// skip handlers added during that touch.
				if (mTouchActiveFrame >= handler.mFrame)
				{
					handler.mDelegate(pos);
				}
			}
			
			handler = next;
		}
	}
}
