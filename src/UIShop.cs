/// <summary>
/// The shop window.
/// </summary>
public class UIShop : UIWindow
{
	/// <summary>
	/// Raised each time the player enters the shop.
	/// </summary>
	public static event voidDelegate EventShopEntered;
}
