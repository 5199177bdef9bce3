using UnityEngine;

/// <summary>
/// The map camera's view: customSize is how many world units half the screen height covers.
/// </summary>
public class KView : MonoBehaviour
{
	public static KView instance;

	public float customSize = 1f;

	void Awake()
	{
		instance = this;
	}
}
