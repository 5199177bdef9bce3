/// <summary>
/// Counts store purchases of purchaseID and completes once the count reaches objectif.
/// </summary>
public class PurchaseCondition : AchievementCondition
{
	private string purchaseID;

	public PurchaseCondition(int value, string purchaseID)
	{
		objectif = value;
		this.purchaseID = purchaseID;
	}

	public override void Register()
	{
		Purchase.EventPurchaseBought += OnPurchaseBought;
	}

	public override void Unregister()
	{
		Purchase.EventPurchaseBought -= OnPurchaseBought;
	}

	private void OnPurchaseBought(Purchase purchase)
	{
		if (purchase.id == purchaseID)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
