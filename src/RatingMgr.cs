using UnityEngine;

/// <summary>
/// The rating prompt's manager in a scene: instance is the one awake. The prompt itself is the
/// device's, so here it is only logged.
/// </summary>
public class RatingMgr : MonoBehaviour
{
	public static RatingMgr instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows the rating prompt at once, whatever the usage counts say.
	/// </summary>
	public void DebugRating()
	{
		Debug.Log("RatingMgr : rating prompt");
	}
}
