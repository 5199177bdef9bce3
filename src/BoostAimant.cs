using UnityEngine;

/// <summary>
/// The magnet boost: its cut-scene is the magnet one. Once its collect ends, for its duration
/// (lengthened by the magnet upgrade) the level's flowers within its reach of the heroine are drawn
/// towards her, where her collect trigger collects them.
/// </summary>
public class BoostAimant : Boost
{
	public float duration;
	public float reach;
	public float attractSpeed;

	private AKSprite selrorix;
	private float _durationFactor;
	private float _timeLeft;
	private bool attracting;

	private BoostAimant()
	{
		upgrade = EUpgrades.boostAimant;
	}

	public override float Duration
	{
		get { return duration * _durationFactor; }
	}

	public override float TimeLeft
	{
		get { return _timeLeft; }
	}

	protected override void OpenCutScene()
	{
		UIBoostCutScene.MagnetCutScene.Open();
	}

	public override void StartBoost(OTSprite boostObjectSprite)
	{
		base.StartBoost(boostObjectSprite);
		selrorix = SelrorixGlobal.KGO.selrorixSprite;
		_durationFactor = UpgradesMgr.GetUpgradeBonus(upgrade, level)["duration"];
	}

	public override void StartBoostCollect()
	{
		base.StartBoostCollect();
		_timeLeft = Duration;
		triggerSprite.visible = false;
		Destroy(triggerSprite.gameObject);
	}

	public override void EndBoostCollect()
	{
		base.EndBoostCollect();
		attracting = true;
	}

	/// <summary>
	/// The time left counts down at the run's speed factor, as the other boosts' do.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (!attracting)
			return;
		Vector3 target = selrorix.transform.position;
		foreach (GameObject flower in LevelLoader.levelFlowers)
		{
			if (flower != null && Vector3.Distance(flower.transform.position, target) <= reach)
				flower.transform.position = Vector3.MoveTowards(flower.transform.position, target, attractSpeed * Time.deltaTime);
		}
		_timeLeft -= Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
		if (_timeLeft <= 0)
		{
			_timeLeft = 0;
			attracting = false;
			EndBoost();
		}
	}

	public override void ResetBoost()
	{
		_timeLeft = Duration;
	}
}
