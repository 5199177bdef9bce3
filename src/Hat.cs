/// <summary>
/// A hat: buying it puts it on; buying a hat already owned puts it on or takes it off.
/// </summary>
public class Hat : Custom
{
	public Hat()
	{
		category = EGoodCategories.hat;
	}

	public override bool Buy()
	{
		if (Bought)
		{
			CustomsMgr.EquipedHat = CustomsMgr.EquipedHat == this ? null : this;
			return true;
		}
		return base.Buy();
	}

	protected override void OnBuy()
	{
		base.OnBuy();
		CustomsMgr.EquipedHat = this;
	}
}
