/*
 * Turns the first touch into swipe and tap events. A Swipe record starts at TouchPhase.Began. On
 * every move, end or cancel, its span is measured; once long enough it is classified into a
 * direction and raised, and the record is then dropped, so one gesture gives at most one swipe. A
 * touch that ends without a swipe becomes a tap: OnTapScreen with the position, then HandleTap for
 * single, double and delayed single taps. Clearing AcceptInput drops any gesture in progress.
 */
using UnityEngine;
using System;

public class TouchInput : MonoBehaviour
{
	public bool AcceptInput{get;set;}
	public event Action<SwipeDirection> OnSwipe;
	public event Action<Vector3> OnTapScreen;
	public event Action OnDelayedSingleTap;
	public event Action OnDoubleTap;
	public event Action OnSingleTap;
	
	void Awake()
	{
		AcceptInput = true;
	}
	
	void Update()
	{
		if(AcceptInput)
		{
			HandleControls();
		}
		else if(currentSwipe != null || wasDoubleTapped)
		{
			currentSwipe = null;
			wasDoubleTapped = false;
		}
	}
	
	private void HandleControls()
	{
		if(Input.touchCount > 0)
		{
			// Only the first touch is tracked; other fingers are ignored.
			Touch touch = Input.touches[0];
			
			if(touch.phase == TouchPhase.Began)
			{
				currentSwipe = new Swipe();
				currentSwipe.start = touch.position;
				currentSwipe.startTime = Time.realtimeSinceStartup;
			}
			
			if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)	
			{		
				if(currentSwipe != null)
				{
					currentSwipe.endTime = Time.realtimeSinceStartup;
					currentSwipe.end = touch.position;
					SwipeDirection dir = AnalyzeSwipe(currentSwipe);
					if(dir != SwipeDirection.None)
					{
						if(OnSwipe != null)
						{
							OnSwipe(dir);
						}
					
						currentSwipe = null;
					}
				}
			}
			
			// currentSwipe is still set only if no swipe fired, so this branch handles taps alone.
			if(touch.phase == TouchPhase.Ended && currentSwipe != null)
			{
				currentSwipe.endTime = Time.realtimeSinceStartup;
				currentSwipe.end = touch.position;
				if(AnalyzeSwipe(currentSwipe) == SwipeDirection.None)
				{
					if(OnTapScreen != null)
					{
						OnTapScreen(touch.position);
					}
					HandleTap();
				}
			}
		}
		
	}
	
	private class Swipe
	{
		public Vector3 start;
		public float startTime;
		public Vector3 end;
		public float endTime;
	}
	
	[System.Serializable]
	public class InputInfo
	{
		/// <summary>
		/// minDistance is in inches, because AnalyzeSwipe divides pixels by dpi; doubleTapDuration
		/// is in seconds.
		/// </summary>
		public float minDistance = 0.1f;
		public float doubleTapDuration = 0.3f;
	}
	public enum SwipeDirection
	{
		Up,
		Down,
		Left,
		Right,
		None
	}
	public InputInfo swipeInfo;
	public float swipeDownwardsWeight;
	public float swipeHorizontalWeight;
	public float swipeUpwardsWeight;
	private Swipe currentSwipe;
	private float lastTapTime = 0;
	private bool wasDoubleTapped = false;
	
	/// <summary>
	/// OnSingleTap fires for every tap. A tap within doubleTapDuration of the previous one raises
	/// OnDoubleTap, but the next quick tap only resets the flag, so four quick taps give double
	/// taps on the second and fourth. A slow tap raises OnDelayedSingleTap.
	/// </summary>
	private void HandleTap()
	{
		if(OnSingleTap != null)
		{
			OnSingleTap();
		}
		if(Time.realtimeSinceStartup < lastTapTime + swipeInfo.doubleTapDuration)
		{
			if(!wasDoubleTapped)
			{
				if(OnDoubleTap != null)
				{
					OnDoubleTap();
				}
				wasDoubleTapped = true;
			}
			else
			{
				wasDoubleTapped = false;
			}
		}
		else
		{
			wasDoubleTapped = false;
			if(OnDelayedSingleTap != null)
			{
				OnDelayedSingleTap();
			}
		}
		lastTapTime = Time.realtimeSinceStartup;
	}
	
	private SwipeDirection AnalyzeSwipe(Swipe swipe)
	{
		// Converts the distance from pixels to inches. Screen.dpi returns 0 when unknown, and in
		// that case 96 is assumed; e.g. 192 px at 96 dpi is 2 inches.
		float dpi = Screen.dpi;
		if(dpi <= 1)
		{
			dpi = 96;
		}
		float currentSwipeDistance = (Vector2.Distance(swipe.start, swipe.end) / dpi);
		
		if(currentSwipeDistance < swipeInfo.minDistance)
		{
			return SwipeDirection.None;
		}
		
		Vector3 swipeDir = (swipe.end - swipe.start);

		SwipeDirection result = SwipeDirection.None;
		float bestScore = 0;
		// Each weight is a percentage boost for its axis, e.g. 20 makes upward projections score
		// 1.2 times higher. The largest positive projection wins, and a tie keeps the earlier
		// direction in Up, Down, Left, Right order.
		float upwardsBoost = 1.0f + swipeUpwardsWeight*0.01f;
		float downwardsBoost = 1.0f + swipeDownwardsWeight*0.01f;
		float horizontalBoost = 1.0f + swipeHorizontalWeight*0.01f;
 	
		float swipeDot = Vector3.Dot(swipeDir, (Vector3.up * upwardsBoost));
		if(swipeDot > bestScore)
		{
			bestScore = swipeDot;
			result = SwipeDirection.Up;
		}
		
		swipeDot = Vector3.Dot(swipeDir, (Vector3.down * downwardsBoost));
		if(swipeDot > bestScore)
		{     
			bestScore = swipeDot;
			result = SwipeDirection.Down;
		}   
    
		swipeDot = Vector3.Dot(swipeDir, (Vector3.left * horizontalBoost));
		if(swipeDot > bestScore)
		{             
			bestScore = swipeDot;
			result = SwipeDirection.Left;
		}                            
		
		swipeDot = Vector3.Dot(swipeDir, (Vector3.right * horizontalBoost));
		if(swipeDot > bestScore)
		{       
			bestScore = swipeDot;
			result = SwipeDirection.Right;
		}
		
		return result;
	}
}
