using UnityEngine;

/// <summary>
/// The run of a level (KGO, one in the level scene): the scrolling speed and the view and heroine
/// it moves, the flowers and medals collected, the end of the run (the heroine's death or the
/// finish line) and the run's events that the HUD, missions and achievements follow.
/// </summary>
public class SelrorixGlobal : MonoBehaviour
{
	public delegate void VoidDelegate();
	public delegate void IntDelegate(int value);
	public delegate void ABBSpriteDelegate(ABBSprite sprite);

	public static event VoidDelegate EventLevelStart;
	public static event VoidDelegate EventGameEnd;
	public static event IntDelegate EventFlowersChanged;
	public static event IntDelegate EventMedalCollect;
	public static event ABBSpriteDelegate EventEnnemyKilled;
	public static event ABBSpriteDelegate EventEnnemyEvade;
	public static event ABBSpriteDelegate EventEnnemyMountKilled;

	public static SelrorixGlobal KGO;

	/// <summary>
	/// Scrolling speed in hundreds of pixels a second, kept between gameSpeedMin and gameSpeedMax.
	/// </summary>
	public float gameSpeed = 10;
	public float gameSpeedMin = 10;
	public float gameSpeedMax = 20;
	/// <summary>
	/// Slow motion of the run: 1 is normal time.
	/// </summary>
	public float speedFactor = 1;
	public float mountSpeedFactor = 1.5f;
	/// <summary>
	/// Height in pixels of a line of the level's grid.
	/// </summary>
	public float LineH = 64;
	/// <summary>
	/// Pixels along x that the level's lines shift by from one line to the next (they are slanted).
	/// </summary>
	public float angleOffset = 0;
	public AKSprite selrorixSprite;
	/// <summary>
	/// The level's scenes played during the run, each once the run reaches its distance.
	/// </summary>
	public TimedCutscene[] timedCutscenes = new TimedCutscene[0];
	/// <summary>
	/// The level scene's result sequence, shown resultDelay seconds after the run ends.
	/// </summary>
	public GameObject resultSequence;
	public float resultDelay = 2;

	[HideInInspector]
	public bool victory;
	[HideInInspector]
	public ABBSprite LastHitObstacle;
	[HideInInspector]
	public int initFlowers;
	[HideInInspector]
	public int initDiamonds;
	/// <summary>
	/// Metres run (100 pixels a metre).
	/// </summary>
	[HideInInspector]
	public int Distance;

	private int flowers;
	private bool[] medals = new bool[3];
	private bool paused;
	private bool gameOver;

	public int Flowers
	{
		get { return flowers; }
		set
		{
			flowers = value;
			if (EventFlowersChanged != null) EventFlowersChanged(flowers);
		}
	}

	/// <summary>
	/// Metres to the finish line, 0 without one.
	/// </summary>
	public int Objectif
	{
		get { return Finish.finishLine != null ? (int)(Finish.finishLine.transform.position.x / 100f) : 0; }
	}

	void Awake()
	{
		KGO = this;
	}

	void OnDestroy()
	{
		if (KGO == this)
			KGO = null;
	}

	void Start()
	{
		initFlowers = GlobalConfig.Instance.Flowers;
		initDiamonds = GlobalConfig.Instance.Diamonds;

		UIFlowers.Flowers.Open();
		UIMedal.Medal.Open();
		UIMiniMap.Minimap.Open();
		UICutScene.Cutscene.Open();
		if (EventLevelStart != null) EventLevelStart();
		Flowers = 0;
	}

	void Update()
	{
		if (paused || gameOver || selrorixSprite == null)
			return;
		gameSpeed = Mathf.Clamp(gameSpeed, gameSpeedMin, gameSpeedMax);
		Vector2 move = new Vector2(Time.deltaTime * speedFactor * 100f * gameSpeed, 0);
		OT.view.position += move;
		selrorixSprite.sprite.position += move;
		Distance = (int)(selrorixSprite.transform.position.x / 100f);
	}

	public static void StartWorldMusic()
	{
		if (MusicMgr.Instance != null)
		{
			string worldid = LevelsMgr.activeWorld != null ? LevelsMgr.activeWorld.id : "w1";
			MusicMgr.Instance.PlayMusicOnce(worldid + "_intro", true);
			MusicMgr.Instance.PlayMusicLoopNext(worldid + "_loop", false);
		}
	}

	public float GetAngleOffset()
	{
		return angleOffset;
	}

	public bool isGamePause()
	{
		return paused;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	public bool IsGameOver()
	{
		return gameOver;
	}

	/// <summary>
	/// A medal of the level (1 to 3) collected in this run.
	/// </summary>
	public void CollectMedal(int medal)
	{
		medals[medal - 1] = true;
		if (EventMedalCollect != null) EventMedalCollect(medal);
	}

	/// <summary>
	/// Whether the medal of index 0 to 2 was collected in this run.
	/// </summary>
	public bool MedalCollectedInLevel(int index)
	{
		return medals[index];
	}

	public void EnnemyKilled(ABBSprite ennemy)
	{
		if (EventEnnemyKilled != null) EventEnnemyKilled(ennemy);
	}

	public void EnnemyEvaded(ABBSprite ennemy)
	{
		if (EventEnnemyEvade != null) EventEnnemyEvade(ennemy);
	}

	public void EnnemyMountKilled(ABBSprite ennemy)
	{
		if (EventEnnemyMountKilled != null) EventEnnemyMountKilled(ennemy);
	}

	/// <summary>
	/// The heroine was killed by obstacle.
	/// </summary>
	public void GameOver(ABBSprite obstacle)
	{
		LastHitObstacle = obstacle;
		EndGame();
	}

	/// <summary>
	/// The run is won: the active level is completed with the medals collected and the rank of the
	/// share of its flowers collected (wood above 25%, bronze above 50%, silver above 75%, gold for
	/// all).
	/// </summary>
	public void Victory()
	{
		victory = true;
		selrorixSprite.state = State.Victory;
		float share = LevelLoader.totalFlowers > 0 ? (float)(LevelLoader.totalFlowers - LevelLoader.levelFlowers.Count) / LevelLoader.totalFlowers : 0;
		GameMode rank = share >= 1 ? GameMode.GOLD : share > 0.75f ? GameMode.SILVER : share > 0.5f ? GameMode.BRONZE : share > 0.25f ? GameMode.WOOD : GameMode.NONE;
		LevelsMgr.CompleteActiveLevel(rank, medals);
		EndGame();
	}

	private void EndGame()
	{
		if (gameOver)
			return;
		gameOver = true;
		if (EventGameEnd != null) EventGameEnd();
		if (resultSequence != null)
			StartCoroutine(ShowResult());
	}

	private System.Collections.IEnumerator ShowResult()
	{
		yield return new WaitForSeconds(resultDelay);
		resultSequence.SetActive(true);
	}
}
