// Stand-in for the touch-input library: a component in the scene that reads the engine's touches
// each frame and raises the library's static events, one ELRENORTouch a finger. Touch events mark a
// finger's contact; control events follow the held touch (start, each move, each later frame with its
// press time, end); a tap is a short release that stayed within minMove of where it began.
using System.Collections.Generic;
using UnityEngine;

public class ELRENORTouch
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float pressTime;
	internal Vector2 startPosition;
}

public class ELRENORInputControl : MonoBehaviour
{
	public delegate void elrenorTouchDelegate(ELRENORTouch touch);

	public static event elrenorTouchDelegate EventTouchStart, EventTouchEnd, EventControlStart, EventControlMove, EventControlUpdate, EventControlEnd, EventTap;

	/// <summary>Squared screen distance (callers compare it with a squared distance) a touch may travel and stay a tap.</summary>
	public static float minMove = 100f;

	private const float tapTime = 0.5f;

	private readonly Dictionary<int, ELRENORTouch> held = new Dictionary<int, ELRENORTouch>();

	private void Update()
	{
		foreach (Touch t in Input.touches)
		{
			ELRENORTouch touch;
			if (t.phase == TouchPhase.Began || !held.TryGetValue(t.fingerId, out touch))
			{
				touch = new ELRENORTouch { fingerId = t.fingerId, position = t.position, startPosition = t.position };
				held[t.fingerId] = touch;
				Raise(EventTouchStart, touch);
				Raise(EventControlStart, touch);
				continue;
			}
			touch.pressTime += Time.deltaTime;
			touch.deltaPosition = t.position - touch.position;
			touch.position = t.position;
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				held.Remove(t.fingerId);
				Raise(EventControlEnd, touch);
				Raise(EventTouchEnd, touch);
				if (touch.pressTime <= tapTime && (touch.position - touch.startPosition).sqrMagnitude <= minMove) Raise(EventTap, touch);
				continue;
			}
			if (touch.deltaPosition != Vector2.zero) Raise(EventControlMove, touch);
			Raise(EventControlUpdate, touch);
		}
	}

	private static void Raise(elrenorTouchDelegate handlers, ELRENORTouch touch)
	{
		if (handlers != null) handlers(touch);
	}
}
