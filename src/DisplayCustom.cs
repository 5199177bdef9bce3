using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A custom (hat) shown on the heroine; the shown ones are listed so effects on her reach them.
/// </summary>
public class DisplayCustom : MonoBehaviour
{
	public static List<DisplayCustom> customs = new List<DisplayCustom>();

	void OnEnable()
	{
		customs.Add(this);
	}

	void OnDisable()
	{
		customs.Remove(this);
	}

	/// <summary>
	/// Shows the custom's frame that goes with the frame its wearer (the animating sprite it sits
	/// on) shows.
	/// </summary>
	public void UpdateFrame()
	{
		OTSprite sprite = GetComponent<OTSprite>();
		OTAnimatingSprite wearer = transform.parent != null ? transform.parent.GetComponent<OTAnimatingSprite>() : null;
		if (sprite != null && wearer != null)
			sprite.frameIndex = wearer.frameIndex;
	}
}
