/*
 * Removes its own game object as soon as the component wakes.
 */
using UnityEngine;

using Applicasa;

public class StoreKitMgr : MonoBehaviour {
	
	void Awake()
	{
		Destroy(gameObject);
	}
}
