using System.Collections.Generic;

/// <summary>
/// Something the shop sells: priced in a currency, bought with in-game currency by Buy, which
/// spends the price through GlobalConfig and then calls OnBuy. Subclasses say when a good is
/// available, bought or buyable and what buying it gives. A good may be bound to the backend's
/// virtual currency or virtual good of the same name.
/// </summary>
public class ShopGood
{
	public delegate void goodDelegate(ShopGood good);
	public static event goodDelegate EventGoodBought;

	public string id;
	public EGoodCategories category;
	public float Price;
	public ECurrency Currency;

	private Applicasa.VirtualCurrency _virtualCurrency;
	private Applicasa.VirtualGood _virtualGood;

	public virtual Applicasa.VirtualCurrency virtualCurrency
	{
		get { return _virtualCurrency; }
		set { _virtualCurrency = value; }
	}

	public virtual Applicasa.VirtualGood virtualGood
	{
		get { return _virtualGood; }
		set { _virtualGood = value; }
	}

	public virtual string Name
	{
		get { return Localization.Localize("shopgood_name_" + id); }
	}

	public virtual string Description
	{
		get { return Localization.Localize("shopgood_desc_" + id); }
	}

	public virtual bool Available
	{
		get { return true; }
	}

	public virtual bool Affordable
	{
		get { return GlobalConfig.Instance.CanSpend(Price, Currency); }
	}

	public virtual bool Buyable
	{
		get { return true; }
	}

	public virtual bool Bought
	{
		get { return false; }
	}

	public virtual bool IsPromo
	{
		get { return false; }
	}

	/// <summary>
	/// What unlocks a good that is not available yet, shown with RequirementIcon in its place.
	/// </summary>
	public virtual string Requirement
	{
		get { return string.Empty; }
	}

	public virtual string RequirementIcon
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// Buys with in-game currency: false, and nothing changes, when the good is not available, not
	/// buyable or its price cannot be spent.
	/// </summary>
	public virtual bool Buy()
	{
		if (Available && Buyable && GlobalConfig.Instance.Spend(Price, Currency))
		{
			OnBuy();
			Save();
			return true;
		}
		return false;
	}

	protected virtual void OnBuy()
	{
		if (EventGoodBought != null)
			EventGoodBought(this);
	}

	/// <summary>
	/// Gives again what a past purchase gave, without paying.
	/// </summary>
	public virtual void Restore()
	{
		OnBuy();
		Save();
	}

	public virtual void Save()
	{
	}

	public virtual void OnVirtualGoodPurchaseSucceed()
	{
		Save();
	}

	public virtual void OnVirtualGoodGiveSucceed()
	{
		Save();
	}

	/// <summary>
	/// Looks the id up in every catalogue: purchases, items and shop purchases, hats.
	/// </summary>
	public static ShopGood GetGoodById(string id)
	{
		List<ShopGood> goods = new List<ShopGood>();
		if (PurchaseMgr.Purchases != null)
			goods.AddRange(PurchaseMgr.Purchases.ToArray());
		goods.AddRange(ItemsMgr.ItemsList.ToArray());
		goods.AddRange(ItemsMgr.Purchases.ToArray());
		goods.AddRange(CustomsMgr.Customs.ToArray());
		return goods.Find(delegate(ShopGood good) { return good.id == id; });
	}
}
