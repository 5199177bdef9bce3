using UnityEngine;

/// <summary>
/// The level's finish line: the run is won when the heroine reaches it.
/// </summary>
public class Finish : MonoBehaviour
{
	public static Finish finishLine;

	void Awake()
	{
		finishLine = this;
	}

	void OnDestroy()
	{
		if (finishLine == this)
			finishLine = null;
	}

	void Update()
	{
		SelrorixGlobal kgo = SelrorixGlobal.KGO;
		if (kgo != null && !kgo.IsGameOver() && kgo.selrorixSprite.transform.position.x >= transform.position.x)
		{
			kgo.Victory();
		}
	}
}
