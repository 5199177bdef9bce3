using UnityEngine;

/// <summary>
/// The heroine's collect zone: a sprite object entering it is collected.
/// </summary>
[RequireComponent(typeof(OTSprite))]
public class CollectTrigger : MonoBehaviour
{
	void Awake()
	{
		GetComponent<OTSprite>().onEnter = OnEnter;
	}

	private void OnEnter(Collider other)
	{
		ABBSprite collected = other.GetComponent<ABBSprite>();
		if (collected != null)
		{
			collected.OnCollect();
		}
	}
}
