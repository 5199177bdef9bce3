/// <summary>
/// Counts buys of shop goods of the category goodCategory (an EGoodCategories name) and completes
/// once the count reaches objectif.
/// </summary>
public class BuyShopGoodCategoryCondition : AchievementCondition
{
	private string goodCategory;

	public BuyShopGoodCategoryCondition(int value, string goodCategory)
	{
		objectif = value;
		this.goodCategory = goodCategory;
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
		if (good.category.ToString() == goodCategory)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
