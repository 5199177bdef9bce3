// Stand-in for the 2D sprite library's manager (OT) and view (OTView): the view is the camera's
// object, its position the camera's x and y; OT finds it and keeps the animations loaded by name.
using System.Collections.Generic;
using UnityEngine;

public static class OT
{
	private static OTView _view;
	private static readonly Dictionary<string, OTAnimation> animations = new Dictionary<string, OTAnimation>();

	public static OTView view
	{
		get
		{
			if (!_view) _view = Object.FindObjectOfType<OTView>();
			return _view;
		}
	}

	public static void AddAnimation(OTAnimation animation) { animations[animation.name] = animation; }
	public static void RemoveAnimation(string name) { animations.Remove(name); }

	public static OTAnimation AnimationByName(string name)
	{
		OTAnimation animation;
		return name != null && animations.TryGetValue(name, out animation) ? animation : null;
	}
}

/// <summary>Sits on the object of the camera that shows the sprites.</summary>
public class OTView : MonoBehaviour
{
	public int cameraDepth = -1000;

	public Vector2 position
	{
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, cameraDepth); }
	}

	public void InitView() { position = position; }
}
