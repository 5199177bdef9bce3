/// <summary>
/// Gives quantity of the item itemId.
/// </summary>
public class ConsumableReward : Reward
{
	public string itemId;
	public int quantity;

	public ConsumableReward(string itemId, int quantity)
	{
		this.itemId = itemId;
		this.quantity = quantity;
	}

	public override string description
	{
		// The formatted quantity, a space, then the shop name: itemId potion looks up
		// shopgood_name_potion.
		get { return TextFormatter.FormatNumber(quantity) + " " + Localization.Localize("shopgood_name_" + itemId); }
	}

	public override string icon
	{
		get { return "icon_" + itemId; }
	}

	public override void OnReward()
	{
		// An unknown id gives nothing; otherwise the whole quantity is added in one step.
		Item item = ItemsMgr.GetItemById(itemId);
		if (item != null)
			item.Quantity += quantity;
	}
}
