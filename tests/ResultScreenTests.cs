using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The screens around a run: the pets at its start, the loading screen, the result sequence and screen after it.</summary>
public class ResultScreenTests : BackendTest
{
	static void Tap(Component view)
	{
		view.gameObject.SendMessage("OnPress", false);
	}

	[Fact]
	public void PetsAtARunStartAreTakenFromStockBoughtOrWaitForThePurchaseShopAndTheFreeOneIsTakenForFree()
	{
		StartBackend();
		LevelsMgr.GetLevelById("1_5").Completed = true;
		SelrorixGlobal.KGO = new GameObject("KGO").AddComponent<SelrorixGlobal>();
		UIPets pets = UIPets.Pets;
		pets.openDuration = 1;
		pets.Open(null);
		EngineHost.Wait(0.5f);
		UIPetView[] views = pets.viewsParent.GetComponentsInChildren<UIPetView>();
		Assert.Equal(new[] { "pet_heart", "pet_protector", "pet_scream", "pet_turret" }, views.Select(v => v.Pet.id));
		UIPetView heart = views[0];
		Assert.Equal(new Vector3(160, 240, 0), heart.transform.localPosition);
		Tap(views[1]);
		Tap(heart);
		Assert.True(heart.Selected && !views[1].Selected);
		Assert.Equal(0, heart.Pet.Quantity);
		EngineHost.Wait(2.5f);
		Assert.Equal(EWindowState.closed, pets.state);

		ApplicasaMgr.GiveVirtualCurrency(3, Applicasa.Currency.SecondaryCurrency);
		Drain();
		pets.Open(null);
		EngineHost.Wait(0.5f);
		Tap(heart);
		Drain();
		Assert.True(heart.Selected);
		Assert.Equal(0, GlobalConfig.Instance.Diamonds);
		Assert.Equal(0, heart.Pet.Quantity);
		EngineHost.Wait(2.5f);

		pets.Open(null);
		EngineHost.Wait(0.5f);
		Tap(heart);
		EngineHost.Wait(2f);
		Assert.Equal(EWindowState.opened, pets.state);
		Assert.Equal(EWindowState.opened, UIShop.Shop.state);
		Assert.True(SelrorixGlobal.KGO.isGamePause() && !pets.viewsParent.gameObject.activeSelf);
		ApplicasaMgr.GiveVirtualCurrency(3, Applicasa.Currency.SecondaryCurrency);
		Drain();
		EngineHost.Press("ShopPanel", "OnBackPressed");
		Drain();
		Assert.True(heart.Selected && !SelrorixGlobal.KGO.isGamePause());
		Assert.Equal(0, GlobalConfig.Instance.Diamonds);
		EngineHost.Wait(2.5f);
		Assert.Equal(EWindowState.closed, pets.state);

		pets.openDuration = 3;
		pets.Open("pet_heart");
		EngineHost.Wait(0.5f);
		Assert.True(heart.IsPromo && !views[1].IsPromo && !views[1].IsSelectable);
		Tap(views[1]);
		Assert.False(views[1].Selected);
		EngineHost.Wait(4f);
		Assert.Equal(EWindowState.opened, pets.state);
		Tap(heart);
		Assert.True(heart.Selected);
		Assert.Equal(0, heart.Pet.Quantity);
		EngineHost.Wait(3.5f);
		Assert.Equal(EWindowState.closed, pets.state);
	}
}
