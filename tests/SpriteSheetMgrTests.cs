/*
 * Exercises the sprite-sheet manager's frame-deferred loading and its per-name reference counting.
 * The event handlers are attached before the load calls because the loads complete during the host
 * steps. They are detached in the finally block so that a failing assertion cannot leave them
 * subscribed for later tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpriteSheetMgrTests : HostTest
{
	[Fact]
	public void NamesLoadOnTheNextFrameAndUnloadWithTheirLastUser()
	{
		List<string> textures = new List<string>();
		int sheetsLoaded = 0;
		SpriteSheetMgr.stringDelegate onTexture = name => textures.Add(name);
		SpriteSheetMgr.voidDelegate onSheets = () => sheetsLoaded++;
		SpriteSheetMgr.EventTextureLoaded += onTexture;
		SpriteSheetMgr.EventSpriteSheetsLoaded += onSheets;
		try
		{
			SpriteSheetMgr.LoadTexture("refcount_test");
			SpriteSheetMgr.LoadTexture("refcount_test");
			SpriteSheetMgr.LoadSpriteSheet("refcount_sheet");
			SpriteSheetMgr.LoadAnimation("Menu_Pig_ani");
			Assert.Null(SpriteSheetMgr.GetTexture("refcount_test"));
			// The animation's frameset data can be read before any frame steps, unlike the texture
			// checked just above.
			Assert.Equal(20, OT.AnimationByName("Menu_Pig_ani").GetFrameset("run_scared").startFrame);
			EngineHost.Step(2);
			// The texture was requested twice but its load event is reported once.
			Assert.Equal(new[] { "refcount_test" }, textures);
			Assert.Equal(1, sheetsLoaded);
			// Two loads count as two users, so the first unload leaves the texture in place and
			// only the second one removes it.
			SpriteSheetMgr.UnloadTexture("refcount_test");
			Assert.NotNull(SpriteSheetMgr.GetTexture("refcount_test"));
			SpriteSheetMgr.UnloadTexture("refcount_test");
			Assert.Null(SpriteSheetMgr.GetTexture("refcount_test"));
			SpriteSheetMgr.UnloadAnimation("Menu_Pig_ani");
			Assert.Null(OT.AnimationByName("Menu_Pig_ani"));
			SpriteSheetMgr.UnloadSpriteSheet("refcount_sheet");
		}
		finally
		{
			SpriteSheetMgr.EventTextureLoaded -= onTexture;
			SpriteSheetMgr.EventSpriteSheetsLoaded -= onSheets;
		}
	}
}
