/// <summary>
/// A customisation of the heroine: available from a player level, bought once and kept in the save.
/// </summary>
public class Custom : ShopGood
{
	/// <summary>
	/// Player level from which the custom can be bought.
	/// </summary>
	public int levelRequiered;

	public override bool Available
	{
		get { return GlobalConfig.Instance.PlayerLevel >= levelRequiered; }
	}

	public override bool Bought
	{
		get { return SaveGame.GetInt("custom_" + id) == 1; }
	}

	public override bool Buyable
	{
		get { return !Bought; }
	}

	public override string Requirement
	{
		get { return levelRequiered.ToString(); }
	}

	public override string RequirementIcon
	{
		get { return "icon_level"; }
	}

	protected override void OnBuy()
	{
		SaveGame.SetInt("custom_" + id, 1);
		base.OnBuy();
	}
}
