/// <summary>
/// Gives one booster (a pet item) boosterId.
/// </summary>
public class BoosterReward : Reward
{
	public string boosterId;

	public BoosterReward(string boosterId)
	{
		this.boosterId = boosterId;
	}

	public override string description
	{
		// The name shown is the shop's localized name for this booster, found under shopgood_name_
		// plus its id.
		get { return Localization.Localize("shopgood_name_" + boosterId); }
	}

	public override string icon
	{
		get { return "icon_" + boosterId; }
	}

	public override void OnReward()
	{
		// An id that matches no item gives nothing and raises no error; otherwise the quantity
		// goes up by one.
		Item item = ItemsMgr.GetItemById(boosterId);
		if (item != null)
			item.Quantity++;
	}
}
