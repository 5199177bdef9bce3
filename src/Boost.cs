using UnityEngine;

/// <summary>
/// Base of the boosts a pickup gives. The pickup starts its own copy with StartBoost; touching the
/// pickup calls StartBoostCollect, which makes it the current boost (cancelling another kind, or
/// refilling the running one of the same kind, in which case the start is cancelled), opens its
/// cut-scene and plays its music. The collect ends after collectDuration (0: the boost ends it
/// itself) with EndBoostCollect, which shows the boost timer; EndBoost gives the world music back
/// and removes the boost.
/// </summary>
public class Boost : MonoBehaviour
{
	public delegate void BoostDelegate(Boost boost);
	/// <summary>
	/// Raised when the heroine collects the boost's pickup.
	/// </summary>
	public static event BoostDelegate EventBoostCollected;

	public static Boost CurrentBoost;

	public EUpgrades upgrade;
	public string boostMusic;
	public float collectDuration = 0;

	[HideInInspector]
	public int level;
	[HideInInspector]
	public bool cancelStart;
	[HideInInspector]
	public OTSprite triggerSprite;

	private bool collecting;
	private float collectTimer;

	public virtual float Duration
	{
		get { return 0; }
	}

	public virtual float TimeLeft
	{
		get { return 0; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
		if (CurrentBoost == this)
			CurrentBoost = null;
	}

	protected virtual void Update()
	{
		if (collecting && collectDuration > 0)
		{
			collectTimer += Time.deltaTime;
			if (collectTimer >= collectDuration)
			{
				EndBoostCollect();
			}
		}
	}

	/// <summary>
	/// The boost's level is the player's upgrade level.
	/// </summary>
	public virtual void StartBoost(OTSprite boostObjectSprite)
	{
		triggerSprite = boostObjectSprite;
		level = UpgradesMgr.GetUpgradeLevel(upgrade);
	}

	public virtual void StartBoostCollect()
	{
		if (EventBoostCollected != null)
			EventBoostCollected(this);

		cancelStart = SelrorixGlobal.KGO.IsGameOver();
		if (!cancelStart && CurrentBoost != null && CurrentBoost != this)
		{
			if (CurrentBoost.GetType() == GetType())
			{
				CurrentBoost.ResetBoost();
				cancelStart = true;
			}
			else
			{
				CurrentBoost.CancelBoost();
			}
		}
		if (cancelStart)
			return;

		CurrentBoost = this;
		collecting = true;
		collectTimer = 0;
		OpenCutScene();
		if (MusicMgr.Instance != null && !string.IsNullOrEmpty(boostMusic))
			MusicMgr.Instance.PlayMusicLoop(boostMusic, true);
	}

	public virtual void EndBoostCollect()
	{
		if (!collecting)
			return;
		collecting = false;
		UIBoostTimer.BoostTimer.Open();
	}

	public virtual void EndBoost()
	{
		collecting = false;
		if (CurrentBoost == this)
		{
			CurrentBoost = null;
			if (!SelrorixGlobal.KGO.victory)
				SelrorixGlobal.StartWorldMusic();
		}
		Destroy(gameObject);
	}

	public virtual void CancelBoost()
	{
		EndBoost();
	}

	public virtual void ResetBoost()
	{
	}

	protected virtual void OpenCutScene()
	{
	}
}
