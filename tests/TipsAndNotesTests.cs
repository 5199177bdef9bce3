/*
 * Tests two backend services. Local notes are scheduled when the application pauses or quits and
 * cleared when it regains focus. Tips are filtered by player level and active world, and tutorials
 * are looked up by id. Each test sets up game state first and then drives the managers through
 * broadcast engine messages or direct calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TipsAndNotesTests : BackendTest
{
	[Fact]
	public void PausingSchedulesTheNotesOfRechargingPetsAndComingLivesAndFocusCancelsThem()
	{
		LevelsMgr.GetLevelById("1_5").Completed = true;
		PetItem heart = (PetItem)ItemsMgr.GetItemById("pet_heart");
		heart.rechargeTime = 600;
		heart.Use();
		GlobalConfig.Instance.Lives = GlobalConfig.Instance.MaxLives - 2;
		RakooLocalNotesMgr mgr = Object.FindObjectOfType<RakooLocalNotesMgr>();
		// The remaining times are read before the pause so that the scheduled delays can be
		// compared with them.
		int petSeconds = heart.SecondsToRecharged, livesSeconds = (int)GlobalConfig.Instance.SecondsToMaxLives;

		EngineHost.SendToAll("OnApplicationPause", true);
		// Only the notes whose conditions hold are enabled, in this order: the heart pet that is
		// recharging, then the two lives notes, because lives are two below the maximum.
		Assert.Equal(new[] { "pet_heart", "next_life", "max_life" }, mgr.notes.Where(n => n.enabled).Select(n => n.id));
		// the notes count real seconds, so a second may pass between these reads and the pause
		Assert.InRange(mgr.GetLocalNote("pet_heart").delay, petSeconds - 1, petSeconds);
		Assert.InRange(mgr.GetLocalNote("max_life").delay, livesSeconds - 1, livesSeconds);
		Assert.Equal(3, NotificationServices.scheduledLocalNotifications.Length);
		Assert.Equal("The heart pet is ready for a new run!", NotificationServices.scheduledLocalNotifications[0].alertBody);

		EngineHost.SendToAll("OnApplicationFocus", true);
		Assert.Empty(NotificationServices.scheduledLocalNotifications);

		// With the lives refilled, quitting schedules only the pet note. The selector maps any
		// body that mentions the heart to its id, so the check does not depend on the full text.
		GlobalConfig.Instance.RechargeLives();
		EngineHost.SendToAll("OnApplicationQuit");
		Assert.Equal(new[] { "pet_heart" }, NotificationServices.scheduledLocalNotifications.Select(n => n.alertBody.Contains("heart") ? "pet_heart" : n.alertBody));
	}

	[Fact]
	public void TipsFitThePlayersLevelAndWorldAndTutorialsAreFoundById()
	{
		Assert.True(TipsMgr.LoadTips());
		int tips = TipsMgr.tips.Count;
		Assert.True(TipsMgr.LoadTips());
		// Loading a second time must not add duplicate tips.
		Assert.Equal(tips, TipsMgr.tips.Count);
		GlobalConfig.Instance.PlayerLevel = 10;
		LevelsMgr.activeWorld = LevelsMgr.GetWorldById("w4");
		for (int i = 0; i < 20; i++)
		{
			Tip tip = TipsMgr.GetTipToDisplay();
			// The tip id is passed as the assertion message so a failure names the tip that did
			// not fit.
			Assert.True(tip.minLevel <= 10 && tip.maxLevel >= 10 && (tip.worlds.Count == 0 || tip.worlds.Contains("w4")), tip.id);
		}
		// Once these three are removed, no tip fits, and the method returns a tip whose id is null
		// rather than a null reference.
		TipsMgr.tips.RemoveAll(t => t.id == "run" || t.id == "medals" || t.id == "w4_boss");
		Assert.Null(TipsMgr.GetTipToDisplay().id);
		Tutorial hat = TipsMgr.GetTutorial("hat");
		Assert.Equal("You can now afford a hat in the shop.", hat.tips[0].desc);
		Assert.Equal("Hat", hat.desc);
		Assert.Null(TipsMgr.GetTutorial("nothing").id);
	}
}
