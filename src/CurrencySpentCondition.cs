/// <summary>
/// Adds up what is spent of one currency and completes once the total reaches objectif.
/// </summary>
public class CurrencySpentCondition : AchievementCondition
{
	private ECurrency currency;

	public CurrencySpentCondition(int value, ECurrency currency)
	{
		objectif = value;
		this.currency = currency;
	}

	public override void Register()
	{
		GlobalConfig.EventCurrencySpent += OnCurrencySpent;
	}

	public override void Unregister()
	{
		GlobalConfig.EventCurrencySpent -= OnCurrencySpent;
	}

	private void OnCurrencySpent(int quantity, ECurrency spent)
	{
		if (spent == currency)
		{
			Progress += quantity;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
