/*
 * Moves, scales and resets this object's transform in response to static touch events. A move adds
 * the touch's position delta to the local position, an update scales it by press time, and an end
 * or a tap restores unit scale, with a tap also moving the object to (0, 0, 50).
 */
using UnityEngine;

public class TestScript : MonoBehaviour {
	void Start () {
	
		// The handlers are attached to static events, so OnDestroy must detach each one, or the
		// events would keep calling this component after it is destroyed.
		ELRENORInputControl.EventControlStart += OnControlStart;
		ELRENORInputControl.EventControlEnd += OnControlEnd;
		ELRENORInputControl.EventControlMove += OnControlMove;
		ELRENORInputControl.EventControlUpdate += OnControlUpdate;
		ELRENORInputControl.EventTap += OnTap;
	}
	
	void OnDestroy()
	{
		ELRENORInputControl.EventControlStart -= OnControlStart;
		ELRENORInputControl.EventControlEnd -= OnControlEnd;
		ELRENORInputControl.EventControlMove -= OnControlMove;
		ELRENORInputControl.EventControlUpdate -= OnControlUpdate;
		ELRENORInputControl.EventTap -= OnTap;
	}
	
	void OnControlStart (ELRENORTouch touch)
	{
		Debug.Log("start");
	}
	
	void OnControlEnd (ELRENORTouch touch)
	{
		transform.localScale = Vector3.one;
		Debug.Log("end");
	}
	
	void OnControlMove (ELRENORTouch touch)
	{
		Vector3 offset = new Vector3(touch.deltaPosition.x, touch.deltaPosition.y, 0f);
		
		transform.localPosition += offset;
	}
	
	void OnControlUpdate (ELRENORTouch touch)
	{
		// Scale grows with hold time: a pressTime of 2 gives (2, 2, 2), until OnControlEnd or
		// OnTap sets it back to one.
		transform.localScale = Vector3.one * touch.pressTime;
	}
	
	void OnTap (ELRENORTouch touch)
	{
		Debug.Log("Tap");
		transform.localScale = Vector3.one;
		transform.localPosition = new Vector3(0,0,50f);
	}
}
