/// <summary>
/// Counts uses of the item itemID and completes once the count reaches objectif.
/// </summary>
public class UseItemCondition : AchievementCondition
{
	private string itemID;

	public UseItemCondition(int value, string itemID)
	{
		objectif = value;
		this.itemID = itemID;
	}

	public override void Register()
	{
		Item.EventItemUsed += OnItemUsed;
	}

	public override void Unregister()
	{
		Item.EventItemUsed -= OnItemUsed;
	}

	private void OnItemUsed(Item item)
	{
		if (item.id == itemID)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
