using UnityEngine;

/// <summary>
/// Drives the roots of a run, which the heroine can set off.
/// </summary>
public class RootMaster : MonoBehaviour
{
	public delegate void VoidDelegate();
	public static event VoidDelegate EventRootsActivated;
}
