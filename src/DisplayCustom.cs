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
}
