using UnityEngine;

/// <summary>
/// An object of the level that drives its roots: the heroine touching it sets them off, once.
/// </summary>
public class RootMaster : ABBSprite
{
	public delegate void VoidDelegate();
	public static event VoidDelegate EventRootsActivated;

	/// <summary>
	/// The roots, inactive until set off.
	/// </summary>
	public GameObject roots;

	public override void OnCollect()
	{
		if (roots.activeSelf)
			return;
		roots.SetActive(true);
		if (EventRootsActivated != null)
			EventRootsActivated();
	}
}
