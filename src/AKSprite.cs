using UnityEngine;

/// <summary>
/// The heroine of a run.
/// </summary>
public class AKSprite : MonoBehaviour
{
	public delegate void VoidDelegate();
	public delegate void ABBSpriteDelegate(ABBSprite sprite);
	/// <summary>
	/// An enemy killed by her dash.
	/// </summary>
	public static event ABBSpriteDelegate EventDashKill;
	public static event VoidDelegate EventFootprint;
}
