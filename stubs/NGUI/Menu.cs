// Stand-in for the UI widget library (NGUI) that the menu uses: the checkbox, the camera's
// current touch, the button that forwards its click as a message, and the scale tween. Nothing is
// drawn; each keeps what the scripts set.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public UISprite checkSprite;
}

/// <summary>The camera that turns input into messages; currentTouch is the touch being handled, null outside a handler.</summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 delta;
	}

	public static MouseOrTouch currentTouch;
}

/// <summary>Sends functionName to target (its own object when none) when clicked.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}
