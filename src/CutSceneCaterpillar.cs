/*
 * Plays a caterpillar intro as a coroutine. Play places two runs of rocks, walks the hero in, then
 * spawns two caterpillar heads with trailing body segments and moves each head in its own
 * LaunchCaterpillar coroutine. Play waits until the collision callback of either head sets
 * OnRockHit; that flag is the only state the callback and Play share. It then plays the surprised
 * animation, waits, destroys both heads and each active CaterpillarBody it finds, and scrolls the
 * camera and hero to their end positions. With immediate set, the waits are skipped and the
 * caterpillars never move, but the final scroll still runs for its full duration.
 */
using System.Collections;
using UnityEngine;

public class CutSceneCaterpillar : CutScene
{	public Vector2 selrorixStand;
	/// <summary>
	/// Each rock range is a horizontal run of Count rocks that begins at (Row, Col), with one rock
	/// per column.
	/// </summary>
	public int rockRange1Row;
	public int rockRange1Col;
	public int rockRange1Count;
	public int rockRange2Row;
	public int rockRange2Col;
	public int rockRange2Count;
	/// <summary>
	/// Signed speeds in units of 100 per second: positive moves right and negative moves left. A
	/// speed of 0 leaves the head in place while its body segments still follow it.
	/// </summary>
	public float caterpillar1Speed = 5f;
	public float caterpillar2Speed = -5f;
	public float movingInDuration;
	public int caterpillar1BeginRow;
	public int caterpillar1BeginCol;
	/// <summary>
	/// Number of body segments spawned behind each head; 0 spawns the head alone.
	/// </summary>
	public int caterpillar1PartCount;
	public int caterpillar2BeginRow;
	public int caterpillar2BeginCol;
	public int caterpillar2PartCount;
	public float durationAfterRakooSuprised;
	public string rakooSurprisedAnimationName;

	private OTAnimatingSprite	caterpillar1Sprite;
	private OTAnimatingSprite[] caterpillar1BodySprites;
	private Caterpillar 		caterpillar1Behaviour;
	private OTAnimatingSprite	caterpillar2Sprite;
	private OTAnimatingSprite[] caterpillar2BodySprites;
	private Caterpillar 		caterpillar2Behaviour;
	/// <summary>
	/// Set by OnCollision from either head and polled by Play each frame; nothing sets it back to
	/// false.
	/// </summary>
	private bool 				OnRockHit = false;

	public override void Awake()
	{
		spriteSheetsToLoad = new string[] {"cutscene_boss"};
		base.Awake();
	}

	/// <summary>
	/// Places count rocks from column col onward. For example, row 3, col 10, count 3 fills cells
	/// (3,10), (3,11) and (3,12), while a count of 0 or less places nothing. Each rock's ABBSprite
	/// is left enabled.
	/// </summary>
	private void InstantiateRockRange(int row, int col, int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject go = Instantiate(Resources.Load("Prefabs/LDPrefabs/D/LD_RockValentine")) as GameObject;
			OTAnimatingSprite sprite = go.GetComponent<OTAnimatingSprite>();
			ABBSprite abb = go.GetComponent<ABBSprite>();
			abb.enabled= true;
			abb._row = row;
			abb._col = col + i;
			abb.SetPositionFromRowCol();
			sprite.visible = true;
			go.SetActive(true);
		}
	}

	public override IEnumerator Play()
	{
		SelrorixGlobal.StartWorldMusic();

		// Instantiate Rocks behind rakoo
		InstantiateRockRange(rockRange1Row, rockRange1Col, rockRange1Count);
		InstantiateRockRange(rockRange2Row, rockRange2Col, rockRange2Count);

		// Selrorix Walking forward
		float timer = 0;
		while (timer < movingInDuration && !immediate)
		{
			selrorixSprite.position = Vector2.Lerp(selrorixStart, selrorixStand, selrorixCurve.Evaluate(timer / movingInDuration));
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		selrorixSprite.position = selrorixStand;
		selrorix.GetShadow().gameObject.SetActive(false);
		selrorixSprite.PlayLoop("confiant_menu");

		// Instantiate caterpillars
		GameObject caterpillar1 = Instantiate(Resources.Load("Prefabs/LDPrefabs/D/LD_Caterpillar_FromRight")) as GameObject;
		caterpillar1Sprite = caterpillar1.GetComponent<OTAnimatingSprite>();
		caterpillar1Behaviour = caterpillar1.GetComponent<Caterpillar>();
		caterpillar1Behaviour.enabled= true;
		caterpillar1Behaviour._row = caterpillar1BeginRow;
		caterpillar1Behaviour._col = caterpillar1BeginCol;
		caterpillar1Behaviour.SetPositionFromRowCol();
		// The callback is registered before the launch, so a collision from the first frame of
		// movement is still recorded.
		caterpillar1Sprite.onCollision = OnCollision;
		caterpillar1Sprite.visible = true;
		// Segments are generated after SetPositionFromRowCol, so they are laid out from the head's
		// start position.
		caterpillar1BodySprites = GenerateCaterpillarBody(caterpillar1Sprite, caterpillar1Behaviour, caterpillar1PartCount);
		
		GameObject caterpillar2 = Instantiate(Resources.Load("Prefabs/LDPrefabs/D/LD_Caterpillar_FromLeft")) as GameObject;
		caterpillar2Sprite = caterpillar2.GetComponent<OTAnimatingSprite>();
		caterpillar2Behaviour = caterpillar2.GetComponent<Caterpillar>();
		caterpillar2Behaviour.enabled= true;
		caterpillar2Behaviour._row = caterpillar2BeginRow;
		caterpillar2Behaviour._col = caterpillar2BeginCol;
		caterpillar2Behaviour.SetPositionFromRowCol();
		caterpillar2Sprite.onCollision = OnCollision;
		caterpillar2Sprite.visible = true;
		caterpillar2BodySprites = GenerateCaterpillarBody(caterpillar2Sprite, caterpillar2Behaviour, caterpillar2PartCount);

		// Launch caterpillars
		StartCoroutine(LaunchCaterpillar(caterpillar1Sprite, caterpillar1Behaviour, caterpillar1BodySprites, caterpillar1Speed));
		StartCoroutine(LaunchCaterpillar(caterpillar2Sprite, caterpillar2Behaviour, caterpillar2BodySprites, caterpillar2Speed));

		// Wait rakoo hits the rocks
		while(!OnRockHit && !immediate)
			yield return new WaitForEndOfFrame();

		// Play surprise animation
		selrorixSprite.PlayOnce(rakooSurprisedAnimationName);
		// Waits for the one-shot surprised animation to end before switching back to the looping
		// idle pose.
		while (selrorixSprite.isPlaying && !immediate)
			yield return new WaitForEndOfFrame();
		selrorixSprite.PlayLoop("confiant_menu");
		
		// Wait selrorix surprised
		if (!immediate)
			yield return new WaitForSeconds(durationAfterRakooSuprised);
		
		// Destroying a head also ends its LaunchCaterpillar loop, because the sprite then compares
		// equal to null.
		if (caterpillar1Sprite != null)
			Destroy(caterpillar1Sprite.gameObject);
		
		if (caterpillar2Sprite != null)
			Destroy(caterpillar2Sprite.gameObject);
		
		// Segments are found by component type rather than through the stored arrays, so the body
		// parts of both caterpillars are found with one search.
		CaterpillarBody[] caterpilarBodyParts = FindObjectsOfType(typeof(CaterpillarBody)) as CaterpillarBody[];
		for (int i = 0; i < caterpilarBodyParts.Length; i++)
		{
			if (caterpilarBodyParts[i] != null)
			{
				Destroy(caterpilarBodyParts[i].gameObject);
			}
		}
		
		// Selrorix Scrolling from left to right
		selrorixSprite.PlayLoop("confiant");
		selrorix.GetShadow().gameObject.SetActive(true);
		timer = 0;
		UICutScene.Cutscene.skip.gameObject.SetActive(false);
		while (timer < duration) 
		{
			view.position = Vector2.Lerp(viewStart, viewEnd, scrollingCurve.Evaluate(timer / duration));
			view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
			
			selrorixSprite.position = Vector2.Lerp(selrorixStand, selrorixEnd, selrorixCurve.Evaluate(timer / duration));
			
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		view.position = viewEnd;
		view.camera.transform.position = new Vector3(view.position.x, view.position.y, view.cameraDepth);
		selrorixSprite.position = selrorixEnd;
	}

	/// <summary>
	/// Each frame this moves the head by deltaTime * 100 * speed, then re-places every segment at a
	/// fixed distance from the head. Segment i sits at head + bodyPartOffset * (i + 1), so an
	/// offset of 20 puts the segments at +20, +40 and +60.
	/// </summary>
	private IEnumerator LaunchCaterpillar(OTAnimatingSprite sprite, Caterpillar caterpillar, OTAnimatingSprite[] bodySprites, float caterpillarSpeed)
	{
		while (sprite != null && caterpillar != null && !immediate)
		{
			if(caterpillarSpeed != 0)
			{
				float deltaX = Time.deltaTime * 100f * caterpillarSpeed;
				sprite.position += new Vector2(deltaX, 0);
			}
			// Recomputing each segment from the head every frame keeps the spacing rigid,
			// whichever way the head is moving.
			for (int i = 0; i < bodySprites.Length; i++)
			{
				bodySprites[i].position = sprite.position + new Vector2(caterpillar.bodyPartOffset * (i + 1), 0);
			}
			yield return new WaitForEndOfFrame();			
		}
	}

	private void OnCollision(Collider item)
	{
		// Any collision of either head sets the flag, because the colliding item is not inspected.
		OnRockHit = true;
	}
	
	/// <summary>
	/// Loads the body template once, then clones it bodyLength times. Each clone's
	/// CaterpillarBody.head is linked to this caterpillar, its flip is matched to the head's, and
	/// it is positioned with the same offset formula LaunchCaterpillar uses.
	/// </summary>
	private OTAnimatingSprite[] GenerateCaterpillarBody(OTAnimatingSprite sprite, Caterpillar caterpillar, int bodyLength)
	{
		GameObject template = Resources.Load("Prefabs/FX/FX_Caterpillar_Body", typeof(GameObject)) as GameObject;
		OTAnimatingSprite[] bodySprites = new OTAnimatingSprite[bodyLength];
		for (int i = 0; i < bodyLength; i++)
		{
			GameObject go = Instantiate(template) as GameObject;
			bodySprites[i] = go.GetComponent<OTAnimatingSprite>();
			CaterpillarBody body = bodySprites[i].GetComponent<CaterpillarBody>();
			body.head = caterpillar;
			bodySprites[i].flipHorizontal = sprite.flipHorizontal;
			bodySprites[i].position = sprite.position + new Vector2(caterpillar.bodyPartOffset * (i + 1), 0);
		}
		return bodySprites;
	}
}
