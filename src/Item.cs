/// <summary>
/// A consumable good: each buy adds one to the stock kept in the save, each use takes one.
/// </summary>
public class Item : ShopGood
{
	public delegate void itemDelegate(Item item);
	public static event itemDelegate EventItemUsed;

	/// <summary>
	/// The stock before any buy or use.
	/// </summary>
	public int defaultQuantity;

	public Item()
	{
		category = EGoodCategories.consumable;
	}

	public virtual int Quantity
	{
		get { return SaveGame.HasKey("item_" + id + "_quantity") ? SaveGame.GetInt("item_" + id + "_quantity") : defaultQuantity; }
		set { SaveGame.SetInt("item_" + id + "_quantity", value); }
	}

	public override bool Bought
	{
		get { return Quantity > 0; }
	}

	public virtual void Use()
	{
		if (Quantity > 0)
		{
			Quantity--;
			if (EventItemUsed != null)
				EventItemUsed(this);
		}
	}

	protected override void OnBuy()
	{
		Quantity++;
		base.OnBuy();
	}
}
