using System;

/// <summary>
/// The player's configuration, reached through Instance and kept in SaveGame: level, lives and
/// their recharge, high scores, purchase statistics. Flowers and diamonds are held on the backend:
/// Flowers and Diamonds are the balances last read by UpdateBalance, and spending or giving goes
/// through ApplicasaMgr.
/// </summary>
public class GlobalConfig
{
	public delegate void intDelegate(int value);
	public static event intDelegate EventPlayerLevelChanged;
	public delegate void currencyDelegate(int quantity, ECurrency currency);
	public static event currencyDelegate EventCurrencySpent;

	/// <summary>
	/// Seconds for one life to come back.
	/// </summary>
	public const int LIFE_RECHARGE_SECONDS = 1200;
	private const int DEFAULT_MAX_LIVES = 5;
	private const int HIGHSCORES_COUNT = 10;

	private static GlobalConfig _instance;
	private static bool firstPlayingSession;

	public static GlobalConfig Instance
	{
		get
		{
			if (_instance == null)
				Init();
			return _instance;
		}
	}

	public int Flowers { get; private set; }
	public int Diamonds { get; private set; }

	/// <summary>
	/// God mode of the debug menu: lives are not taken.
	/// </summary>
	public bool InfiniteLifeNumber = false;

	public int[] highScores = new int[HIGHSCORES_COUNT];

	private int playerLevel;
	private int lives;
	private int maxLives;
	/// <summary>
	/// When the next life comes back (UTC), while lives are below the maximum.
	/// </summary>
	private DateTime nextLifeTime;

	#region Init

	/// <summary>
	/// Builds the configuration from the save, restores the upgrade levels, reads the tips and tutorials once and reads the balance.
	/// </summary>
	public static void Init()
	{
		_instance = new GlobalConfig();
		_instance.playerLevel = SaveGame.HasKey("player_level") ? SaveGame.GetInt("player_level") : 1;
		_instance.maxLives = SaveGame.HasKey("max_lives") ? SaveGame.GetInt("max_lives") : DEFAULT_MAX_LIVES;
		_instance.lives = SaveGame.HasKey("lives") ? SaveGame.GetInt("lives") : _instance.maxLives;
		_instance.nextLifeTime = SaveGame.HasKey("next_life_time") ? new DateTime(long.Parse(SaveGame.GetString("next_life_time")), DateTimeKind.Utc) : DateTime.UtcNow;
		for (int i = 0; i < HIGHSCORES_COUNT; i++)
			_instance.highScores[i] = SaveGame.GetInt("highscore_" + i);

		if (!SaveGame.HasKey("first_session_done"))
		{
			firstPlayingSession = true;
			SaveGame.SetInt("first_session_done", 1);
		}

		UpgradesMgr.LoadUpgrades();
		AchievementsMgr.LoadAchievements();
		if (TipsMgr.tutorials.Count == 0)
			TipsMgr.LoadTips();
		_instance.UpdateBalance();
	}

	/// <summary>
	/// Drops the configuration, before the save it was read from is replaced.
	/// </summary>
	public static void Unload()
	{
		_instance = null;
	}

	/// <summary>
	/// Starts a new game: the save is emptied and written, and the configuration built again.
	/// </summary>
	public static void Reset()
	{
		SaveGame.DeleteAll();
		SaveGame.Save();
		Init();
	}

	/// <summary>
	/// Starts the outside services: the offerwall, cross-promotion and, on Amazon, the Amazon
	/// store's purchase updates (answered to the scene's AmazonIAPMgr).
	/// </summary>
	public void InitExternalAPIs()
	{
		OfferwallMgr.Init();
		CrossPromoMgr.Init();

		if (DeviceInfo.IsAmazon)
			AmazonIAP.initiatePurchaseUpdatesRequest();
	}

	#endregion

	#region Currencies

	public void UpdateBalance()
	{
		Applicasa.User user = ApplicasaMgr.User;
		if (user != null)
		{
			Flowers = user.UserMainCurrencyBalance;
			Diamonds = user.UserSecondaryCurrencyBalance;
		}
	}

	/// <summary>
	/// Flowers and diamonds as last read; money is never held, it is paid through a store.
	/// </summary>
	public bool CanSpend(float price, ECurrency currency)
	{
		if (currency == ECurrency.flower)
			return Flowers >= price;
		else if (currency == ECurrency.diamond)
			return Diamonds >= price;
		return false;
	}

	public bool Spend(float price, ECurrency currency)
	{
		if (!CanSpend(price, currency))
			return false;

		ApplicasaMgr.UseVirtualCurrency((int)price, ApplicasaMgr.ConvertCurrency(currency));
		if (EventCurrencySpent != null)
			EventCurrencySpent((int)price, currency);
		return true;
	}

	public void GiveCurrency(int quantity, ECurrency currency)
	{
		ApplicasaMgr.GiveVirtualCurrency(quantity, ApplicasaMgr.ConvertCurrency(currency));
	}

	#endregion

	#region Player

	public int PlayerLevel
	{
		get { return playerLevel; }
		set
		{
			if (playerLevel != value)
			{
				playerLevel = value;
				SaveGame.SetInt("player_level", playerLevel);
				if (EventPlayerLevelChanged != null)
					EventPlayerLevelChanged(playerLevel);
			}
		}
	}

	public static bool IsFirstPlayingSession()
	{
		return firstPlayingSession;
	}

	public static bool IsPayingUser()
	{
		return SaveGame.GetInt("paying_user") == 1;
	}

	public static void SetPayingUser()
	{
		SaveGame.SetInt("paying_user", 1);
	}

	public static int GetTotalFlowersBought()
	{
		return SaveGame.GetInt("total_flowers_bought");
	}

	public static void SetTotalFlowersBought(int value)
	{
		SaveGame.SetInt("total_flowers_bought", value);
	}

	#endregion

	#region Lives

	public int MaxLives
	{
		get { return maxLives; }
		set
		{
			maxLives = value;
			SaveGame.SetInt("max_lives", maxLives);
		}
	}

	/// <summary>
	/// Lives come back one every LIFE_RECHARGE_SECONDS up to MaxLives; losing a life from full
	/// starts the count.
	/// </summary>
	public int Lives
	{
		get
		{
			RegainLives();
			return lives;
		}
		set
		{
			RegainLives();
			if (InfiniteLifeNumber && value < lives)
				return;
			if (lives >= maxLives && value < maxLives)
				nextLifeTime = DateTime.UtcNow.AddSeconds(LIFE_RECHARGE_SECONDS);
			lives = value;
			SaveLives();
		}
	}

	public float SecondsToNextLife
	{
		get
		{
			RegainLives();
			if (lives >= maxLives)
				return 0;
			return (float)(nextLifeTime - DateTime.UtcNow).TotalSeconds;
		}
	}

	public float SecondsToMaxLives
	{
		get
		{
			if (Lives >= maxLives)
				return 0;
			return SecondsToNextLife + (maxLives - lives - 1) * LIFE_RECHARGE_SECONDS;
		}
	}

	public void RechargeLives()
	{
		lives = maxLives;
		SaveLives();
	}

	private void RegainLives()
	{
		while (lives < maxLives && DateTime.UtcNow >= nextLifeTime)
		{
			lives++;
			nextLifeTime = nextLifeTime.AddSeconds(LIFE_RECHARGE_SECONDS);
		}
		SaveLives();
	}

	private void SaveLives()
	{
		SaveGame.SetInt("lives", lives);
		SaveGame.SetString("next_life_time", nextLifeTime.Ticks.ToString());
	}

	#endregion
}
