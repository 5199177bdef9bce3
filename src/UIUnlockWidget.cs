using UnityEngine;

/// <summary>
/// A good shown as unlocked on the result screen; pressing it opens that good in the shop.
/// </summary>
public class UIUnlockWidget : MonoBehaviour
{
	public ShopGood Upgrade;
}
