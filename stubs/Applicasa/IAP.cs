// Stand-in for the online backend SDK (Applicasa): in-app purchases. The currencies and goods come
// from the backend's data file; balances and inventories are the current user's. Buying with real
// money always answers unpaid (there is no store here); giving and using work on the user's record.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Applicasa
{
	/// <summary>
	/// Balances and inventories are counts on the current user, stored under "balance." plus the
	/// currency name and "good." plus the good's title. Each call reports through its callback, and
	/// failures carry an error from Core.Fail: no current user, RealMoney, or too small a count.
	/// BuyVirtualGood charges amount times the good's price in the chosen currency, for example 3
	/// goods at 50 main currency cost 150, and then hands over to GiveVirtualGood. Giving and using
	/// also write the new count into the item's VirtualGoodUserInventory. The revalidate and
	/// refresh coroutines wait one frame and then report failure.
	/// </summary>
	public enum VirtualGoodType { All }

	public class Product
	{
		public string ProductIdentifier;
	}

	public class VirtualGoodCategory
	{
		public string VirtualGoodCategoryName;
	}

	public class VirtualCurrency
	{
		public delegate void GetVirtualCurrencyArrayFinished(bool success, Error error, VirtualCurrencyArray currencies);

		public struct VirtualCurrencyArray
		{
			internal VirtualCurrency[] items;
		}

		public string VirtualCurrencyTitle;
		public int VirtualCurrencyCredit;
		public string LocalPrice;
		public Product Product;

		public static VirtualCurrency[] GetVirtualCurrencyArray(VirtualCurrencyArray array)
		{
			return array.items;
		}
	}

	public class VirtualGood
	{
		public delegate void GetVirtualGoodArrayFinished(bool success, Error error, VirtualGoodArray goods);

		public struct VirtualGoodArray
		{
			internal VirtualGood[] items;
		}

		public string VirtualGoodTitle;
		public VirtualGoodCategory VirtualGoodMainCategory;
		public int VirtualGoodMainCurrency;
		public int VirtualGoodSecondaryCurrency;
		public int VirtualGoodMaxForUser;
		public string VirtualGoodRelatedVirtualGood;
		public int VirtualGoodUserInventory;
		public string LocalPrice;
		public Product Product;

		public static VirtualGood[] GetVirtualGoodArray(VirtualGoodArray array)
		{
			return array.items;
		}
	}

	public static class IAP
	{
		private static string Attr(XmlElement e, string name)
		{
			return e.GetAttribute(name);
		}

		private static int Number(XmlElement e, string name)
		{
			string v = e.GetAttribute(name);
			return v.Length == 0 ? 0 : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void GetVirtualCurrencies(VirtualCurrency.GetVirtualCurrencyArrayFinished callback)
		{
			if (User.GetCurrentUser() == null) { callback(false, Core.Fail("not initialised"), new VirtualCurrency.VirtualCurrencyArray()); return; }
			List<VirtualCurrency> list = new List<VirtualCurrency>();
			foreach (XmlElement e in Core.Catalogue("currency"))
				list.Add(new VirtualCurrency
				{
					VirtualCurrencyTitle = Attr(e, "title"),
					VirtualCurrencyCredit = Number(e, "credit"),
					LocalPrice = Attr(e, "price"),
					Product = new Product { ProductIdentifier = Attr(e, "product") }
				});
			callback(true, new Error(), new VirtualCurrency.VirtualCurrencyArray { items = list.ToArray() });
		}

		public static void GetVirtualGoods(VirtualGoodType type, VirtualGood.GetVirtualGoodArrayFinished callback)
		{
			User user = User.GetCurrentUser();
			if (user == null) { callback(false, Core.Fail("not initialised"), new VirtualGood.VirtualGoodArray()); return; }
			List<VirtualGood> list = new List<VirtualGood>();
			foreach (XmlElement e in Core.Catalogue("good"))
				list.Add(new VirtualGood
				{
					VirtualGoodTitle = Attr(e, "title"),
					VirtualGoodMainCategory = new VirtualGoodCategory { VirtualGoodCategoryName = Attr(e, "category") },
					VirtualGoodMainCurrency = Number(e, "main"),
					VirtualGoodSecondaryCurrency = Number(e, "secondary"),
					VirtualGoodMaxForUser = Number(e, "max"),
					VirtualGoodRelatedVirtualGood = Attr(e, "related"),
					VirtualGoodUserInventory = user.Count("good." + Attr(e, "title")),
					LocalPrice = Attr(e, "price"),
					Product = new Product { ProductIdentifier = Attr(e, "product") }
				});
			callback(true, new Error(), new VirtualGood.VirtualGoodArray { items = list.ToArray() });
		}

		public static void BuyVirtualCurrency(VirtualCurrency item, Action callback)
		{
			callback(false, Core.Fail("payment not completed: " + Core.IAPStatus()), item.VirtualCurrencyTitle, Actions.Purchase);
		}

		public static void GiveCurrency(int amount, Currency kind, Action callback)
		{
			User user = User.GetCurrentUser();
			if (user == null || kind == Currency.RealMoney) { callback(false, Core.Fail("cannot give " + kind), kind.ToString(), Actions.Give); return; }
			user.SetCount("balance." + kind, user.Balance(kind) + amount);
			callback(true, new Error(), kind.ToString(), Actions.Give);
		}

		public static void UseCurrency(int amount, Currency kind, Action callback)
		{
			User user = User.GetCurrentUser();
			if (user == null || kind == Currency.RealMoney || user.Balance(kind) < amount) { callback(false, Core.Fail("not enough " + kind), kind.ToString(), Actions.Use); return; }
			user.SetCount("balance." + kind, user.Balance(kind) - amount);
			callback(true, new Error(), kind.ToString(), Actions.Use);
		}

		/// <summary>With real money the store answers unpaid; with a currency the good's price in it is taken.</summary>
		public static void BuyVirtualGood(VirtualGood item, int amount, Currency kind, Action callback)
		{
			User user = User.GetCurrentUser();
			int price = amount * (kind == Currency.MainCurrency ? item.VirtualGoodMainCurrency : item.VirtualGoodSecondaryCurrency);
			if (kind == Currency.RealMoney) { callback(false, Core.Fail("payment not completed: " + Core.IAPStatus()), item.VirtualGoodTitle, Actions.Purchase); return; }
			if (user == null || user.Balance(kind) < price) { callback(false, Core.Fail("not enough " + kind), item.VirtualGoodTitle, Actions.Purchase); return; }
			user.SetCount("balance." + kind, user.Balance(kind) - price);
			GiveVirtualGood(item, amount, callback);
		}

		public static void GiveVirtualGood(VirtualGood item, int amount, Action callback)
		{
			User user = User.GetCurrentUser();
			if (user == null) { callback(false, Core.Fail("not initialised"), item.VirtualGoodTitle, Actions.Give); return; }
			user.SetCount("good." + item.VirtualGoodTitle, item.VirtualGoodUserInventory = user.Count("good." + item.VirtualGoodTitle) + amount);
			callback(true, new Error(), item.VirtualGoodTitle, Actions.Give);
		}

		public static void UseVirtualGood(VirtualGood item, int amount, Action callback)
		{
			User user = User.GetCurrentUser();
			if (user == null || user.Count("good." + item.VirtualGoodTitle) < amount) { callback(false, Core.Fail("not enough " + item.VirtualGoodTitle), item.VirtualGoodTitle, Actions.Use); return; }
			user.SetCount("good." + item.VirtualGoodTitle, item.VirtualGoodUserInventory = user.Count("good." + item.VirtualGoodTitle) - amount);
			callback(true, new Error(), item.VirtualGoodTitle, Actions.Use);
		}

		public static IEnumerator RevalidateVirtualCurrency(Manager.CallbackInitializeIAP callback)
		{
			yield return null;
			callback(false, Core.Fail(Core.IAPStatus()));
		}

		public static IEnumerator RefreshStore(Manager.CallbackInitializeIAP callback)
		{
			yield return null;
			callback(false, Core.Fail(Core.IAPStatus()));
		}
	}
}
