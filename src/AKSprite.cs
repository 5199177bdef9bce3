using UnityEngine;

/// <summary>
/// The heroine of a run: her animated sprite, what she is doing (state), her invincibility and
/// her ride on a mount. A damaging object she touches kills her, unless she is invincible or the
/// heart pet heals her of it; while dashing she kills it, while riding the mount takes the hit and
/// kills it, and while jumping (a tap as she runs) she passes over it, freaking a biting plant.
/// Running, she leaves a footprint at each step her run cycle lands.
/// </summary>
[RequireComponent(typeof(OTAnimatingSprite))]
public class AKSprite : MonoBehaviour
{
	public delegate void VoidDelegate();
	public delegate void ABBSpriteDelegate(ABBSprite sprite);
	/// <summary>
	/// An enemy killed by her dash.
	/// </summary>
	public static event ABBSpriteDelegate EventDashKill;
	/// <summary>
	/// A footprint left at a landed step of her run.
	/// </summary>
	public static event VoidDelegate EventFootprint;

	/// <summary>
	/// The frameset she runs with.
	/// </summary>
	public static string runFrameset = "confiant";

	public FXShadow shadow;

	[HideInInspector]
	public State state = State.Running;
	[HideInInspector]
	public bool isRiding;
	/// <summary>
	/// The heart pet whose skill is on: it heals her of her next hit.
	/// </summary>
	[HideInInspector]
	public PetSprite healer;

	private OTAnimatingSprite _sprite;
	private float invincibleTimer;
	private bool blinking;
	private int stepFrame = -1;

	public OTAnimatingSprite sprite
	{
		get
		{
			if (_sprite == null)
				_sprite = GetComponent<OTAnimatingSprite>();
			return _sprite;
		}
	}

	void Awake()
	{
		runFrameset = "confiant";
		SpriteSheetMgr.RegisterType(this.GetType());
	}

	void Start()
	{
		sprite.onCollision = OnCollision;
		sprite.PlayLoop(runFrameset);
	}

	void OnDestroy()
	{
		SpriteSheetMgr.UnregisterType(this.GetType());
	}

	void Update()
	{
		if (invincibleTimer > 0)
		{
			invincibleTimer -= Time.deltaTime;
			if (blinking)
				sprite.alpha = invincibleTimer > 0 ? (Mathf.Cos(Mathf.PI * invincibleTimer * 8f) + 1) * 0.5f : 1;
		}
		if (state == State.Running && Input.GetMouseButtonDown(0) && !SelrorixGlobal.KGO.isGamePause())
		{
			state = State.Jumping;
			sprite.PlayOnce("jump");
		}
		else if (state == State.Jumping && !sprite.isPlaying)
			state = State.Running;
		// Back to her run, or her dash, once a played animation is over or its frameset changed.
		string frameset = state == State.Dashing ? BoostDash.Frameset : runFrameset;
		if ((state == State.Running || state == State.Dashing) && (!sprite.isPlaying || sprite.animationFrameset != frameset))
			sprite.PlayLoop(frameset);
		// Her feet land on the first and the middle frame of her run cycle.
		if (state == State.Running && sprite.isPlaying && sprite.frameIndex != stepFrame)
		{
			stepFrame = sprite.frameIndex;
			OTAnimationFrameset run = sprite._animation.GetFrameset(runFrameset);
			if ((stepFrame - run.startFrame) % (run.frameCount / 2) == 0 && EventFootprint != null)
				EventFootprint();
		}
	}

	public bool isDead()
	{
		return state == State.Dead;
	}

	public FXShadow GetShadow()
	{
		return shadow;
	}

	/// <summary>
	/// Nothing hurts her for duration seconds; blink makes her flash meanwhile.
	/// </summary>
	public void SetInvicible(float duration, bool blink)
	{
		invincibleTimer = duration;
		blinking = blink;
	}

	public void StartRiding()
	{
		isRiding = true;
		state = State.MountRunning;
		UIRidingBar.RidingBar.Open();
	}

	public void EndRiding()
	{
		isRiding = false;
		if (state == State.MountRunning)
			state = State.Running;
		UIRidingBar.RidingBar.Close();
	}

	private void OnCollision(Collider other)
	{
		ABBSprite touched = other.GetComponent<ABBSprite>();
		if (touched == null || touched._damages <= 0 || !touched.Collidable() || isDead() || SelrorixGlobal.KGO.IsGameOver())
			return;

		if (isRiding)
		{
			BoostMount mount = Boost.CurrentBoost as BoostMount;
			if (mount != null)
				mount.Collide(touched);
			touched.Kill();
		}
		else if (state == State.Dashing)
		{
			touched.Kill();
			if (EventDashKill != null) EventDashKill(touched);
		}
		else if (state == State.Jumping)
		{
			if (touched is CarnivorPlant)
				((CarnivorPlant)touched).Freak();
		}
		else if (invincibleTimer <= 0 && healer != null)
		{
			healer.sprite.PlayOnce("regen");
			healer = null;
		}
		else if (invincibleTimer <= 0)
		{
			state = State.Dead;
			SelrorixGlobal.KGO.GameOver(touched);
		}
	}
}
