using UnityEngine;

/// <summary>
/// The dash boost: once its collect ends the heroine dashes (State.Dashing) for its duration,
/// lengthened by the dash upgrade, then runs again unless the run is over. In world w3 it is a
/// broom, with the broom cut-scene and her broom frameset.
/// </summary>
public class BoostDash : Boost
{
	public float duration;

	private AKSprite selrorix;
	private float _durationFactor;
	private float _timeLeft;
	private bool dashing;

	private BoostDash()
	{
		upgrade = EUpgrades.boostDash;
	}

	public override float Duration
	{
		get { return duration * _durationFactor; }
	}

	public override float TimeLeft
	{
		get { return _timeLeft; }
	}

	private static bool Broom
	{
		get { return LevelsMgr.activeWorld != null && LevelsMgr.activeWorld.id == "w3"; }
	}

	/// <summary>
	/// The heroine's frameset while she dashes.
	/// </summary>
	public static string Frameset
	{
		get { return Broom ? "broom" : "dash"; }
	}

	protected override void OpenCutScene()
	{
		if (Broom)
			UIBoostCutScene.BroomCutScene.Open();
		else
			UIBoostCutScene.DashCutScene.Open();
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
		if (SelrorixGlobal.KGO.IsGameOver())
			return;
		dashing = true;
		selrorix.state = State.Dashing;
		selrorix.sprite.PlayLoop(Frameset);
	}

	/// <summary>
	/// The time left counts down at the run's speed factor, as the love boost's does.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (dashing)
		{
			_timeLeft -= Time.deltaTime * SelrorixGlobal.KGO.speedFactor;
			if (_timeLeft <= 0)
			{
				_timeLeft = 0;
				EndBoost();
			}
		}
	}

	public override void EndBoost()
	{
		if (!SelrorixGlobal.KGO.IsGameOver())
			selrorix.state = State.Running;
		base.EndBoost();
	}

	public override void ResetBoost()
	{
		_timeLeft = Duration;
	}
}
