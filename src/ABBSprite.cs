using UnityEngine;

/// <summary>
/// The base of every sprite object of a run (enemies, obstacles, pickups). Missions and achievements
/// tell enemies apart by their class name.
/// </summary>
public class ABBSprite : MonoBehaviour
{
}
