/*
 * Tests the shop layer against the backend that StartBackend brings up: the purchase catalogue and
 * its matching to store products, in-game currency spending, money purchases through the store and
 * Amazon, restores, upgrades, offerwall credits, pets and hats. The static helpers read the value
 * captured by an IAP callback right after the call, so they assume the callback has already run by
 * then. Many steps call Drain or EngineHost.Wait before asserting, so that queued backend answers,
 * currency changes and UI alerts land first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : BackendTest
{
	static T Good<T>(string id) where T : ShopGood
	{
		// A cast to the wrong subclass throws InvalidCastException instead of returning null.
		return (T)ShopGood.GetGoodById(id);
	}

	static Applicasa.VirtualCurrency[] Currencies()
	{
		Applicasa.VirtualCurrency[] found = null;
		// If the callback has not run, found is still null and that null is returned.
		Applicasa.IAP.GetVirtualCurrencies((ok, e, list) => found = Applicasa.VirtualCurrency.GetVirtualCurrencyArray(list));
		return found;
	}

	static Applicasa.VirtualGood Backend(string title)
	{
		Applicasa.VirtualGood[] found = null;
		Applicasa.IAP.GetVirtualGoods(Applicasa.VirtualGoodType.All, (ok, e, list) => found = Applicasa.VirtualGood.GetVirtualGoodArray(list));
		// First throws when no good has this exact title, and also when found is still null.
		return found.First(g => g.VirtualGoodTitle == title);
	}

	[Fact]
	public void CatalogueReadsThePurchasesAndAttachesStoreProductsByTheirOwnCaseRules()
	{
		List<Purchase> purchases = PurchaseMgr.Purchases;
		// These counts come from the shipped purchases.xml that the Resources folder provides.
		Assert.Equal(10, purchases.Count);
		Assert.Equal(4, purchases.OfType<WorldPurchase>().Count());
		Assert.Single(purchases.OfType<UltimateItem>());
		// xUnit compares the two dictionaries by their entries, so the order in which the offer
		// was built does not matter.
		Assert.Equal(new Dictionary<ECurrency, int> { { ECurrency.flower, 200000 }, { ECurrency.diamond, 20 } }, purchases.Find(p => p.id == "truelovepack").offer);
		Assert.Equal("w3", ((WorldPurchase)purchases.Find(p => p.id == "haunted_forest")).worldId);

		// Three loaders run while the counter is attached, but only two raises of EventIAPloaded
		// are expected.
		int loads = 0;
		PurchaseMgr.voidDelegate counter = () => loads++;
		PurchaseMgr.EventIAPloaded += counter;
		StartBackend();
		Applicasa.VirtualCurrency[] currencies = Currencies();
		// The currency title is upper-cased, yet "passionate" still gets its price and
		// availability, so currency matching ignores case.
		currencies[0].VirtualCurrencyTitle = "PASSIONATE";
		PurchaseMgr.LoadApplicasaIAP(currencies);
		Applicasa.VirtualGood upper = Backend("wonderland");
		// With the title capitalised, "wonderland" ends up with no virtual good, so goods are
		// matched with case.
		upper.VirtualGoodTitle = "Wonderland";
		PurchaseMgr.LoadGoodsFromApplicasa(new[] { Backend("paradise_beach"), upper });
		// The Amazon sku differs in case from "enchanted_forest" and still attaches its price.
		PurchaseMgr.LoadAmazonIAP(new List<AmazonItem> { new AmazonItem { sku = "enchanted_FOREST", price = "1,99 EUR" } });
		PurchaseMgr.EventIAPloaded -= counter;
		Assert.Equal(2, loads);
		Assert.Equal("$0.99", PurchaseMgr.GetPurchaseById("passionate").localPrice);
		Assert.True(PurchaseMgr.GetPurchaseById("passionate").Available);
		Assert.NotNull(PurchaseMgr.GetPurchaseById("paradise_beach").virtualGood);
		Assert.Null(PurchaseMgr.GetPurchaseById("wonderland").virtualGood);
		Assert.Equal("1,99 EUR", PurchaseMgr.GetPurchaseById("enchanted_forest").localPrice);
		Assert.Equal("Enchanted Forest", PurchaseMgr.GetPurchaseById("enchanted_forest").Name);

		string resources = Path.Combine(Folder, "Resources");
		Directory.CreateDirectory(Path.Combine(resources, "xml"));
		// A cut-off document, so the load below has to fail.
		File.WriteAllText(Path.Combine(resources, "xml", "purchases.xml"), "<purchases><purchase");
		EngineHost.ResourcesFolder = resources;
		try
		{
			// Clears the private static loaded flag, so LoadPurchases parses the file again
			// instead of keeping the catalogue it already has.
			typeof(PurchaseMgr).GetField("loaded", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
			Assert.False(PurchaseMgr.LoadPurchases());
			File.WriteAllText(Path.Combine(resources, "xml", "purchases.xml"), "<purchases><purchase id=\"p\" type=\"ultimate\" currency=\"money\" price=\"1\" productid=\"p\" amazonid=\"\" /></purchases>");
			// Reading Purchases after the failed load picks up the rewritten file and yields a
			// single item.
			Assert.IsType<UltimateItem>(Assert.Single(PurchaseMgr.Purchases));
		}
		finally
		{
			// Points Resources back at the shipped folder so later tests see the real catalogue.
			EngineHost.ResourcesFolder = Path.Combine(System.AppContext.BaseDirectory, "Resources");
		}
	}

	[Fact]
	public void InGameCurrencyBuysAGoodWhenAffordableAndEachPurchaseGivesWhatItSells()
	{
		StartBackend();
		Hat cowboy = (Hat)CustomsMgr.GetCustomById("hat_cowboy");
		ShopGood bought = null;
		ShopGood.goodDelegate listener = g => bought = g;
		ShopGood.EventGoodBought += listener;
		// With no flowers the hat cannot be bought.
		Assert.False(cowboy.Buy());
		ApplicasaMgr.GiveVirtualCurrency(600, Applicasa.Currency.MainCurrency);
		Drain();
		// The 600 credited leave 100 after this purchase, so the cowboy hat costs 500.
		Assert.True(cowboy.Buy());
		Drain();
		ShopGood.EventGoodBought -= listener;
		Assert.Same(cowboy, bought);
		Assert.Equal(100, GlobalConfig.Instance.Flowers);
		Assert.True(cowboy.Bought);
		// Buying a hat also equips it.
		Assert.Same(cowboy, CustomsMgr.EquipedHat);

		// RecoverPurchase delivers the goods without payment: 100 + 5000 = 5100 flowers, plus an
		// alert and the bought-flowers total.
		Good<Purchase>("flowers_exchange").RecoverPurchase();
		Drain();
		Assert.Equal(5100, GlobalConfig.Instance.Flowers);
		Assert.Equal("You received 5000 flowers!", UIAlert.Alert.label.text);
		Assert.Equal(5000, GlobalConfig.GetTotalFlowersBought());

		GlobalConfig.Instance.Lives = 1;
		// The recharge raises lives from 1 to 5.
		Good<Purchase>("lives_recharge").RecoverPurchase();
		Assert.Equal(5, GlobalConfig.Instance.Lives);

		UpgradeLivesPurchase sixth = Good<UpgradeLivesPurchase>("lives_upgrade_6");
		sixth.RecoverPurchase();
		// Recovering the same upgrade twice still leaves MaxLives at 6 and does not mark the next
		// upgrade as bought.
		sixth.RecoverPurchase();
		Assert.Equal(6, GlobalConfig.Instance.MaxLives);
		Assert.True(sixth.Bought && !sixth.Buyable);
		Assert.False(Good<UpgradeLivesPurchase>("lives_upgrade_7").Bought);

		WorldPurchase world = Good<WorldPurchase>("enchanted_forest");
		Assert.False(world.Bought);
		world.RecoverPurchase();
		// A world purchase unlocks every level of its world and lists the world for display.
		Assert.True(LevelsMgr.GetWorldById("w2").levels.All(l => !l.Locked));
		Assert.True(world.Bought);
		Assert.Equal(new[] { "w2" }, LevelsMgr.worldsBoughtToDisplay);
	}

	[Fact]
	public void MoneyPurchasesAreAttemptedAndTheUnpaidAnswerCreditsNothing()
	{
		StartBackend();
		PurchaseMgr.LoadApplicasaIAP(Currencies());
		Purchase pack = PurchaseMgr.GetPurchaseById("passionate");
		// Buy returns true once the request is sent and shows the loading indicator; the unpaid
		// answer arrives later.
		Assert.True(pack.Buy());
		Assert.True(UIAlert.Alert.loading.activeSelf);
		Drain();
		EngineHost.Wait(1);
		// The unpaid answer opens a failure alert, hides the indicator and credits no flowers.
		Assert.False(ApplicasaHandlers.purchaseVirtualCurrencyStatus);
		Assert.Equal(EWindowState.opened, UIAlert.Alert.state);
		Assert.Equal("The transaction failed.", UIAlert.Alert.label.text);
		Assert.False(UIAlert.Alert.loading.activeSelf);
		Assert.Equal(0, GlobalConfig.Instance.Flowers);

		DeviceInfo.IsAmazon = true;
		// Closes the previous alert so the next failure opens it again.
		UIAlert.Alert.ForceClose();
		EngineHost.Wait(1);
		AmazonIAPMgr.Init();
		WorldPurchase world = (WorldPurchase)PurchaseMgr.GetPurchaseById("haunted_forest");
		world.virtualGood = Backend("haunted_forest");
		Assert.True(world.Buy());
		// The sku sent to Amazon is "Haunted_Forest", which differs in case from the purchase id.
		Assert.Equal("Haunted_Forest", PurchaseMgr.lastSkuCalled);
		EngineHost.Wait(1);
		Assert.Equal("The transaction failed.", UIAlert.Alert.label.text);
		Assert.Equal(EWindowState.opened, UIAlert.Alert.state);
		// The failed Amazon answer leaves the backend inventory at 0.
		Assert.Equal(0, Backend("haunted_forest").VirtualGoodUserInventory);
	}

	[Fact]
	public void AnAmazonAnswerOfAlreadyEntitledCreditsTheLastAskedGood()
	{
		StartBackend();
		DeviceInfo.IsAmazon = true;
		AmazonIAPMgr.Init();
		WorldPurchase world = (WorldPurchase)PurchaseMgr.GetPurchaseById("haunted_forest");
		world.virtualGood = Backend("haunted_forest");
		world.Buy();
		// An "Already Entitled" failure is handled as a success for the good last asked for: it
		// reaches the backend inventory and marks the user as paying.
		AmazonIAPManager.purchaseFailed("Already Entitled");
		Drain();
		Assert.Equal(1, Backend("haunted_forest").VirtualGoodUserInventory);
		Assert.True(GlobalConfig.IsPayingUser());
	}

	[Fact]
	public void RestoringRecoversWhatIsNotYetBoughtOrGivesItOnTheBackendButNeverACurrencyPack()
	{
		StartBackend();
		DeviceInfo.IsAmazon = true;
		// Setting up the external APIs on Amazon asks for purchase updates; the log shows an empty
		// answer.
		GlobalConfig.Instance.InitExternalAPIs();
		Assert.True(Logged("purchaseUpdatesRequestSuccessfulEvent. receipt skus: 0"));
		// w4 is unlocked first; of the three receipts, only Paradise_Beach, matched without case,
		// leads to a bought world, and only w1 is listed.
		LevelsMgr.UnlockAllWorldById("w4");
		AmazonIAPManager.purchaseUpdatesRequestSuccessful(new List<string>(), new List<AmazonReceipt> { new AmazonReceipt { sku = "Paradise_Beach" }, new AmazonReceipt { sku = "wonderland" }, null });
		Assert.True(PurchaseMgr.GetPurchaseById("paradise_beach").Bought);
		Assert.Equal(new[] { "w1" }, LevelsMgr.worldsBoughtToDisplay);
		Assert.True(Logged("Purchase not found or already Bought"));

		WorldPurchase world = (WorldPurchase)PurchaseMgr.GetPurchaseById("enchanted_forest");
		world.virtualGood = Backend("enchanted_forest");
		// With the backend inventory at 0, the restore gives the good on the backend but does not
		// mark it bought locally.
		world.OnStoreKitRestored();
		Drain();
		Assert.Equal(1, Backend("enchanted_forest").VirtualGoodUserInventory);
		Assert.False(world.Bought);
		world.virtualGood.VirtualGoodUserInventory = 1;
		// Once the local copy's inventory reads 1, the same restore marks the world bought.
		world.OnStoreKitRestored();
		Assert.True(world.Bought);

		// Restoring a currency pack credits no flowers.
		Good<CurrencyPurchase>("flowers_exchange").Restore();
		Drain();
		Assert.Equal(0, GlobalConfig.Instance.Flowers);
	}

	[Fact]
	public void UpgradesLevelUpOneAtATimeWithinPlayerLevelFundsAndTheirMaximum()
	{
		StartBackend();
		// GlobalConfig.Init reads the saved level under the "upgrade_" + name key.
		SaveGame.SetInt("upgrade_boostMount", 3);
		GlobalConfig.Init();
		Assert.Equal(0, UpgradesMgr.GetUpgradeLevel(EUpgrades.boostLove));
		Assert.Equal(3, UpgradesMgr.GetUpgradeLevel(EUpgrades.boostMount));
		Assert.Equal(1000, UpgradesMgr.GetPrice(EUpgrades.boostLove, 1));
		Assert.Equal(ECurrency.diamond, UpgradesMgr.GetCurrency(EUpgrades.boostLove, 3));
		Assert.Equal(3, UpgradesMgr.GetLevelRequiered(EUpgrades.boostLove, 2));
		Assert.Equal(1.25f, UpgradesMgr.GetUpgradeBonus(EUpgrades.boostLove, 1)["duration"]);
		Assert.Equal("Love boost lasts 50% longer", UpgradesMgr.GetUpgradeDescription(EUpgrades.boostLove, 2));

		// With no funds neither this upgrade nor any upgrade can be bought.
		Assert.False(UpgradesMgr.IsUpgradable(EUpgrades.boostLove));
		Assert.False(UpgradesMgr.CanBuyUpgrade());
		ApplicasaMgr.GiveVirtualCurrency(1000, Applicasa.Currency.MainCurrency);
		Drain();
		// After 1000 flowers, boostLove can be upgraded, but boostDash and boostMount still
		// cannot.
		Assert.True(UpgradesMgr.IsUpgradable(EUpgrades.boostLove));
		Assert.False(UpgradesMgr.IsUpgradable(EUpgrades.boostDash));
		Assert.False(UpgradesMgr.IsUpgradable(EUpgrades.boostMount));
		Assert.True(UpgradesMgr.CanBuyUpgrade());

		// Four attempts stop at level 3, and the saved key follows the level.
		for (int i = 0; i < 4; i++) UpgradesMgr.UpgradeItem(EUpgrades.boostLove);
		Assert.Equal(3, UpgradesMgr.GetUpgradeLevel(EUpgrades.boostLove));
		Assert.Equal(3, SaveGame.GetInt("upgrade_boostLove"));

		// An undefined enum value still returns an upgrade, whose max level is -1 and whose bonus
		// map is empty.
		Upgrade unknown = UpgradesMgr.GetUpgradeByType((EUpgrades)99);
		Assert.Equal(-1, unknown.GetMaxLevel());
		Assert.Empty(UpgradesMgr.GetUpgradeBonus((EUpgrades)99, 0));
	}

	[Fact]
	public void OfferwallAndCrossPromotionListenAskAndCreditEarnedPointsAsFlowers()
	{
		StartBackend();
		OfferwallMgr.Init();
		// Init runs twice; the test checks only the logs that follow.
		OfferwallMgr.Init();
		CrossPromoMgr.Init();
		Assert.True(Logged("Tapjoy: init"));
		Assert.True(Logged("didFailToLoadInterstitialEvent: GameOver"));
		OfferwallMgr.ShowOffers();
		Assert.True(Logged("Tapjoy: no offers to show"));

		// Earned Tapjoy points arrive as a string and are credited one for one as flowers.
		TapjoyAndroidManager.earnedTapPoints("50");
		Drain();
		Assert.Equal(50, GlobalConfig.Instance.Flowers);

		// A failed points update opens the store-connection alert.
		TapjoyAndroidManager.getUpdatePointsFailed("offline");
		EngineHost.Wait(1);
		Assert.Equal(EWindowState.opened, UIAlert.Alert.state);
		Assert.Equal("The connection to the store failed.", UIAlert.Alert.label.text);
	}

	[Fact]
	public void PetsOpenWithTheirLevelAndAnEmptyStockRefillsAfterTheRechargeTime()
	{
		StartBackend();
		PetItem pet = (PetItem)ItemsMgr.GetItemById("pet_heart");
		Assert.False(pet.Available);
		// The pet becomes available once level 1_5 is completed.
		LevelsMgr.GetLevelById("1_5").Completed = true;
		Assert.True(pet.Available);
		Assert.Equal(1, pet.Quantity);
		// A recharge time of 1 makes the refill testable; after Use, SecondsToRecharged reads 1.
		pet.rechargeTime = 1;
		pet.Use();
		Assert.Equal(0, pet.Quantity);
		Assert.Equal(1, pet.SecondsToRecharged);
		Assert.False(pet.Buy());
		// Buying a refill costs secondary currency, and 3 of it are enough.
		ApplicasaMgr.GiveVirtualCurrency(3, Applicasa.Currency.SecondaryCurrency);
		Drain();
		Assert.True(pet.Buy());
		Assert.Equal(1, pet.Quantity);
		pet.Use();
		// Sleeping 1.1 s passes the 1 s recharge, so the empty stock is back to 1 with 0 seconds
		// left.
		System.Threading.Thread.Sleep(1100);
		Assert.Equal(1, pet.Quantity);
		Assert.Equal(0, pet.SecondsToRecharged);
	}

	[Fact]
	public void HatsOpenWithThePlayerLevelAreRestoredFromTheBackendAndAnOwnedOneTogglesOn()
	{
		StartBackend();
		Hat pirate = (Hat)CustomsMgr.GetCustomById("hat_pirate");
		Assert.False(pirate.Available);
		Assert.False(pirate.Buy());
		// The pirate hat opens at player level 3.
		GlobalConfig.Instance.PlayerLevel = 3;
		Assert.True(pirate.Available);

		Applicasa.VirtualGood owned = Backend("hat_pirate");
		owned.VirtualGoodUserInventory = 1;
		// An inventory of 1 on the backend marks the hat bought and equips it, while a backend
		// good with no inventory stays unbought.
		CustomsMgr.LoadFromApplicasa(new[] { owned, Backend("hat_crown") });
		Assert.True(pirate.Bought);
		Assert.False(CustomsMgr.GetCustomById("hat_crown").Bought);
		Assert.Same(pirate, CustomsMgr.EquipedHat);
		// Buy on an owned hat toggles it off and on without spending, so flowers stay at 0.
		Assert.True(pirate.Buy());
		Assert.Null(CustomsMgr.EquipedHat);
		Assert.True(pirate.Buy());
		Assert.Same(pirate, CustomsMgr.EquipedHat);
		Drain();
		Assert.Equal(0, GlobalConfig.Instance.Flowers);
	}
}
