using UnityEngine;

/// <summary>
/// The run's state object, reached through KGO: how the run went and the run's events.
/// </summary>
public class SelrorixGlobal : MonoBehaviour
{
	public delegate void VoidDelegate();
	public delegate void ABBSpriteDelegate(ABBSprite sprite);

	public static event ABBSpriteDelegate EventEnnemyKilled;
	public static event ABBSpriteDelegate EventEnnemyEvade;
	public static event ABBSpriteDelegate EventEnnemyMountKilled;
	/// <summary>
	/// Raised once when the run ends, won or lost.
	/// </summary>
	public static event VoidDelegate EventGameEnd;

	public static SelrorixGlobal KGO;

	public bool victory;
	/// <summary>
	/// Meters run and flowers collected in this run.
	/// </summary>
	public int Distance;
	public int Flowers;
}
