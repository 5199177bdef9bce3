/// <summary>
/// Gives iValue flowers.
/// </summary>
public class FlowerReward : Reward
{
	public int iValue;

	public FlowerReward(int value)
	{
		iValue = value;
	}

	public override string description
	{
		// %value in the localized reward_flower text becomes the formatted count.
		get { return Localization.Localize("reward_flower").Replace("%value", TextFormatter.FormatNumber(iValue)); }
	}

	public override string icon
	{
		get { return "icon_flower"; }
	}

	public override void OnReward()
	{
		// Unlike Spend, this raises no EventCurrencySpent and checks no balance.
		GlobalConfig.Instance.GiveCurrency(iValue, ECurrency.flower);
	}
}
