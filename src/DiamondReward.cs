/// <summary>
/// Gives iValue diamonds.
/// </summary>
public class DiamondReward : Reward
{
	public int iValue;

	public DiamondReward(int value)
	{
		iValue = value;
	}

	public override string description
	{
		// The localized text's %value placeholder takes the formatted count; a text without %value
		// is shown as it is.
		get { return Localization.Localize("reward_diamond").Replace("%value", TextFormatter.FormatNumber(iValue)); }
	}

	public override string icon
	{
		get { return "icon_diamond"; }
	}

	public override void OnReward()
	{
		// This call does not refresh GlobalConfig's Diamonds; only UpdateBalance reads the balance
		// again.
		GlobalConfig.Instance.GiveCurrency(iValue, ECurrency.diamond);
	}
}
