using UnityEngine;

/// <summary>
/// A shadow on the ground under a sprite: it follows the sprite's x.
/// </summary>
public class FXShadow : MonoBehaviour
{
	public Transform owner;

	void LateUpdate()
	{
		if (owner != null)
			transform.position = new Vector3(owner.position.x, transform.position.y, transform.position.z);
	}
}
