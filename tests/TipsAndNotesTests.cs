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

		EngineHost.SendToAll("OnApplicationPause", true);
		Assert.Equal(new[] { "pet_heart", "next_life", "max_life" }, mgr.notes.Where(n => n.enabled).Select(n => n.id));
		Assert.Equal(heart.SecondsToRecharged, mgr.GetLocalNote("pet_heart").delay);
		Assert.Equal((int)GlobalConfig.Instance.SecondsToMaxLives, mgr.GetLocalNote("max_life").delay);
		Assert.Equal(3, NotificationServices.scheduledLocalNotifications.Length);
		Assert.Equal("The heart pet is ready for a new run!", NotificationServices.scheduledLocalNotifications[0].alertBody);

		EngineHost.SendToAll("OnApplicationFocus", true);
		Assert.Empty(NotificationServices.scheduledLocalNotifications);

		GlobalConfig.Instance.RechargeLives();
		EngineHost.SendToAll("OnApplicationQuit");
		Assert.Equal(new[] { "pet_heart" }, NotificationServices.scheduledLocalNotifications.Select(n => n.alertBody.Contains("heart") ? "pet_heart" : n.alertBody));
	}
}
