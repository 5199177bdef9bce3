using UnityEngine;

/// <summary>
/// The base of the boosts a pickup gives (love, mount, ...).
/// </summary>
public class Boost : MonoBehaviour
{
	public delegate void BoostDelegate(Boost boost);
	/// <summary>
	/// Raised when the heroine collects the boost's pickup.
	/// </summary>
	public static event BoostDelegate EventBoostCollected;
}
