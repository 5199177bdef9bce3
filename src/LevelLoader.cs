using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The flowers of the level being played: totalFlowers placed in it, and levelFlowers, those still
/// to collect. Each level scene starts them afresh.
/// </summary>
public class LevelLoader : MonoBehaviour
{
	public static int totalFlowers;
	public static List<GameObject> levelFlowers = new List<GameObject>();

	void Awake()
	{
		totalFlowers = 0;
		levelFlowers.Clear();
	}
}
