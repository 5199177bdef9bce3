/// <summary>
/// Shop categories of goods, named as the backend's good categories.
/// </summary>
public enum EGoodCategories
{
	purchase,
	hat,
	consumable,
	pet
}
