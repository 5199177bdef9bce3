using UnityEngine;

/// <summary>
/// A scripted scene of a level.
/// </summary>
public class CutScene : MonoBehaviour
{
}
