using UnityEngine;

/// <summary>
/// A flower of the level: the heroine's collect trigger adds it to the run's flowers, and it leaves
/// the level's flowers still to collect.
/// </summary>
public class Flower : ABBSprite
{
	public override void OnCollect()
	{
		SelrorixGlobal.KGO.Flowers++;
		LevelLoader.levelFlowers.Remove(gameObject);
		Destroy(gameObject);
	}
}
