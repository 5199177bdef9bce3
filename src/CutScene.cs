using UnityEngine;
using System.Collections;

/// <summary>
/// A scripted scene of a level: Play is the scene, moving the heroine (selrorix, her sprite
/// selrorixSprite) and the view from their start to their end positions along the curves; the
/// run goes on from where the scene left them. With immediate set (a skip) every step jumps to its
/// end. Awake loads the sprite sheets and animations the scene uses, released with
/// UnregisterSpriteSheets when it is destroyed. The level's start scene has playOnStart set; the
/// cut-scene screen plays it.
/// </summary>
public class CutScene : MonoBehaviour
{
	/// <summary>
	/// Set when the player retries the level: its start scene is then skipped.
	/// </summary>
	public static bool OnRetry;

	public AKSprite selrorix;
	public OTAnimatingSprite selrorixSprite;
	public OTView view;

	public Vector2 selrorixStart;
	public Vector2 selrorixEnd;
	public Vector2 viewStart;
	public Vector2 viewEnd;
	public float duration;
	public AnimationCurve scrollingCurve = new AnimationCurve();
	public AnimationCurve selrorixCurve = new AnimationCurve();
	public bool playOnStart;

	[HideInInspector]
	public bool immediate;
	[HideInInspector]
	public string[] spriteSheetsToLoad = new string[0];
	[HideInInspector]
	public string[] animationToLoad = new string[0];

	private bool registered;

	public virtual void Awake()
	{
		registered = true;
		SpriteSheetMgr.RegisterType(this.GetType());
		foreach (string sheet in spriteSheetsToLoad)
			SpriteSheetMgr.LoadSpriteSheet(sheet);
		foreach (string animation in animationToLoad)
			SpriteSheetMgr.LoadAnimation(animation);
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		UnregisterSpriteSheets();
	}

	/// <summary>
	/// Whether the scene's sprite sheets are loaded.
	/// </summary>
	public bool IsReady()
	{
		foreach (string sheet in spriteSheetsToLoad)
			if (!SpriteSheetMgr.IsSpriteSheetLoaded(sheet))
				return false;
		return true;
	}

	public virtual IEnumerator Play()
	{
		yield break;
	}

	public void UnregisterSpriteSheets()
	{
		if (!registered)
			return;
		registered = false;
		SpriteSheetMgr.UnregisterType(this.GetType());
		foreach (string sheet in spriteSheetsToLoad)
			SpriteSheetMgr.UnloadSpriteSheet(sheet);
		foreach (string animation in animationToLoad)
			SpriteSheetMgr.UnloadAnimation(animation);
	}
}
