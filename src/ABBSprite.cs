using UnityEngine;

/// <summary>
/// Base of every sprite object of a run (enemies, obstacles, pickups): it sits beside its OTSprite,
/// on a grid cell of the level (row and column), and moves each frame while updateSpeed is set.
/// Damaging objects (_damages above 0) hurt the heroine; the others are collected through OnCollect.
/// Kill removes the object and raises the run's kill event.
/// </summary>
[RequireComponent(typeof(OTSprite))]
public class ABBSprite : MonoBehaviour
{
	public int _row = 0;
	public int _col = 0;
	public int _damages = 0;
	public int _passionGainOnMountHit = 0;
	public float runningSpeed = 0;
	public float runningSpeedY = 0;
	public ObstacleDirection dir = ObstacleDirection.Left;
	public bool updateSpeed = false;

	/// <summary>
	/// Set by the level for objects it places itself: they wait deactivated until it shows them.
	/// </summary>
	public bool registered = false;
	public bool init = false;

	private OTSprite _sprite;
	private bool killed;

	public OTSprite sprite
	{
		get
		{
			if (_sprite == null)
				_sprite = GetComponent<OTSprite>();
			return _sprite;
		}
	}

	public bool Enabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	/// <summary>
	/// What the run's reports call the object: its kind.
	/// </summary>
	public string Name
	{
		get { return GetType().Name; }
	}

	protected virtual void Awake()
	{
		SpriteSheetMgr.RegisterType(this.GetType());
	}

	protected virtual void Start()
	{
		// Added to what a cut-scene may already listen to on the sprite.
		sprite.onCollision += OnCollision;
		sprite.onOutOfView = OnExitView;
	}

	protected virtual void OnDestroy()
	{
		SpriteSheetMgr.UnregisterType(this.GetType());
	}

	void Update()
	{
		if (updateSpeed && SelrorixGlobal.KGO != null)
		{
			UpdatePos();
		}
	}

	/// <summary>
	/// Runs at runningSpeed (hundreds of pixels a second), following the run's slow motion.
	/// </summary>
	public virtual void UpdatePos()
	{
		if (SelrorixGlobal.KGO.isGamePause()) return;
		sprite.position += new Vector2(Time.deltaTime * 100f * runningSpeed * SelrorixGlobal.KGO.speedFactor, 0);
	}

	public bool Collidable()
	{
		return !killed && sprite.collidable;
	}

	public virtual void OnCollision(Collider collidingObject)
	{
	}

	/// <summary>
	/// A damaging object that leaves the view alive has been evaded.
	/// </summary>
	protected virtual void OnExitView(OTObject owner)
	{
		if (!killed && _damages > 0 && SelrorixGlobal.KGO != null && !SelrorixGlobal.KGO.IsGameOver())
		{
			SelrorixGlobal.KGO.EnnemyEvaded(this);
		}
	}

	/// <summary>
	/// The heroine touched the object with her collect trigger.
	/// </summary>
	public virtual void OnCollect()
	{
	}

	public virtual void Kill()
	{
		if (killed) return;
		killed = true;
		sprite.collidable = false;
		SelrorixGlobal.KGO.EnnemyKilled(this);
		Destroy(gameObject);
	}

	protected virtual void onSpriteReady(OTObject owner)
	{
		sprite.onSpriteReady -= onSpriteReady;
		SetRowColFromPosition();
	}

	/// <summary>
	/// Editor settings: the grid cell follows the position.
	/// </summary>
	protected virtual void CheckSettings()
	{
		SetRowColFromPosition();
	}

	/// <summary>
	/// Places the object on its grid cell, the inverse of SetRowColFromPosition.
	/// </summary>
	public void SetPositionFromRowCol()
	{
		sprite.position = new Vector2(_col * SelrorixGlobal.KGO.LineH, _row * SelrorixGlobal.KGO.LineH);
	}

	protected void SetRowColFromPosition()
	{
		_row = Mathf.RoundToInt(sprite.position.y / SelrorixGlobal.KGO.LineH);
		_col = Mathf.RoundToInt(sprite.position.x / SelrorixGlobal.KGO.LineH);
	}

	/// <summary>
	/// Keeps what the editor changed; the scene holds the values.
	/// </summary>
	protected void SaveSettings()
	{
	}
}
