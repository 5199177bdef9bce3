using UnityEngine;
using System.Collections;

/// <summary>
/// The bird boss's sprite: it flies in a loop; Hit plays its hit animation in a loop (speedFactor
/// times faster) until Fly, HitOnce plays it a number of times and flies again.
/// </summary>
[RequireComponent(typeof(OTAnimatingSprite))]
public class BirdBehaviour : MonoBehaviour
{
	public string flyAnimationName = "fly";
	public string hitAnimationName = "hit";

	private OTAnimatingSprite sprite;

	void Awake()
	{
		sprite = GetComponent<OTAnimatingSprite>();
		SpriteSheetMgr.RegisterType(this.GetType());
	}

	void OnDestroy()
	{
		SpriteSheetMgr.UnregisterType(this.GetType());
	}

	void Start()
	{
		Fly();
	}

	public void Fly()
	{
		StopAllCoroutines();
		sprite.speed = 1f;
		sprite.PlayLoop(flyAnimationName);
	}

	public void Hit(float speedFactor)
	{
		StopAllCoroutines();
		sprite.speed = speedFactor;
		sprite.PlayLoop(hitAnimationName);
	}

	public void HitOnce(float speedFactor, int numberOfAnimations)
	{
		StopAllCoroutines();
		StartCoroutine(HitTimes(speedFactor, numberOfAnimations));
	}

	private IEnumerator HitTimes(float speedFactor, int numberOfAnimations)
	{
		sprite.speed = speedFactor;
		for (int i = 0; i < numberOfAnimations; i++)
		{
			sprite.PlayOnce(hitAnimationName);
			while (sprite.isPlaying)
				yield return null;
		}
		sprite.speed = 1f;
		sprite.PlayLoop(flyAnimationName);
	}
}
