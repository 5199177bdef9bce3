/// <summary>
/// Counts visits to the shop and completes once the count reaches objectif.
/// </summary>
public class ShopCondition : AchievementCondition
{
	public ShopCondition(int value)
	{
		objectif = value;
	}

	public override void Register()
	{
		UIShop.EventShopEntered += OnShopEntered;
	}

	public override void Unregister()
	{
		UIShop.EventShopEntered -= OnShopEntered;
	}

	private void OnShopEntered()
	{
		Progress++;

		if (Progress >= objectif)
		{
			Completed();
		}
	}
}
