// Stand-in for the FingerGestures touch-gesture kit: its static gesture events, SkipNextTap, and host calls that make the gestures.
using System;
using UnityEngine;

/// <summary>
/// Gesture events the game's scene controller subscribes to (the handlers' bool results say whether the gesture was
/// used). The host makes taps with Tap, at screen pixels.
/// </summary>
public static class FingerGestures
{
	public enum SwipeDirection { Right, Left, Up, Down }

	public delegate bool FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate bool FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate bool TapEventHandler(Vector2 fingerPos);
	public delegate bool DragBeginEventHandler(Vector2 fingerPos);
	public delegate bool DragMoveEventHandler(Vector2 fingerPos, Vector2 delta);
	public delegate bool DragEndEventHandler(Vector2 fingerPos);
	public delegate bool SwipeEventHandler(Vector2 startPos, SwipeDirection direction, float velocity);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;
	public static event TapEventHandler OnTap;
	public static event DragBeginEventHandler OnDragBegin;
	public static event DragMoveEventHandler OnDragMove;
	public static event DragEndEventHandler OnDragEnd;
	public static event SwipeEventHandler OnSwipe;

	static bool bSkipTap;

	/// <summary>The tap that follows the current finger-down is not reported.</summary>
	public static void SkipNextTap() { bSkipTap = true; }

	/// <summary>The host: finger down, then the tap (unless SkipNextTap was called meanwhile), then finger up.</summary>
	public static void Tap(Vector2 screenPos)
	{
		bSkipTap = false;
		Input.mousePosition = screenPos;
		if (OnFingerDown != null) OnFingerDown(0, screenPos);
		bool bSkip = bSkipTap;
		bSkipTap = false;
		if (!bSkip && OnTap != null) OnTap(screenPos);
		if (OnFingerUp != null) OnFingerUp(0, screenPos, 0.1f);
	}
}
