/// <summary>
/// Counts buys of the shop good goodID and completes once the count reaches objectif.
/// </summary>
public class BuyShopGoodCondition : AchievementCondition
{
	private string goodID;

	public BuyShopGoodCondition(int value, string goodID)
	{
		objectif = value;
		this.goodID = goodID;
	}

	public override void Register()
	{
		ShopGood.EventGoodBought += OnGoodBought;
	}

	public override void Unregister()
	{
		ShopGood.EventGoodBought -= OnGoodBought;
	}

	private void OnGoodBought(ShopGood good)
	{
		if (good.id == goodID)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
