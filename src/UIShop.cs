using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The shop: a carousel of UIItemView tiles, named after their goods, one per good of the types it
/// is opened on, the selected type's goods first. goodToOpen, when set, is the tile centred on the
/// next opening. The back button completes the shop; the caller then closes it. Closing remembers
/// which hats and pets were seen available, which is what a tile's "new" stamp compares with.
/// </summary>
public class UIShop : UICaroussel
{
	private static UIShop _instance;
	private static string panelName = "ShopPanel";

	public static UIShop Shop
	{
		get
		{
			if (_instance == null)
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			return _instance;
		}
	}

	public static Type[] defaultAvailableTypes = new Type[] { typeof(Hat), typeof(PetItem), typeof(Item), typeof(Purchase) };

	/// <summary>
	/// Raised each time the player enters the shop.
	/// </summary>
	public static event voidDelegate EventShopEntered;

	public ShopGood goodToOpen;

	private List<Type> types = new List<Type>();
	private List<ShopGood> goods = new List<ShopGood>();

	protected override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	public void OpenSpecialShop(Type[] availableTypes, Type selectedType)
	{
		types.Clear();
		types.Add(selectedType);
		foreach (Type type in availableTypes)
		{
			if (!types.Contains(type))
				types.Add(type);
		}
		Open();
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		SetElementsToDisplay();
		if (EventShopEntered != null)
			EventShopEntered();
	}

	protected override IEnumerator SettingElements()
	{
		isSetting = true;

		goods.Clear();
		List<ShopGood> all = new List<ShopGood>();
		if (PurchaseMgr.Purchases != null)
			all.AddRange(PurchaseMgr.Purchases.ToArray());
		all.AddRange(ItemsMgr.ItemsList.ToArray());
		all.AddRange(ItemsMgr.Purchases.ToArray());
		all.AddRange(CustomsMgr.Customs.ToArray());
		foreach (Type type in types)
			goods.AddRange(all.FindAll(delegate(ShopGood good) { return ShownAs(good) == type; }));

		for (int i = 0; i < goods.Count; i++)
		{
			if (i == elements.Count)
			{
				GameObject tile = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Widget/ItemView"));
				tile.transform.parent = childParent;
				tile.transform.localScale = Vector3.one;
				UIItemView view = tile.GetComponent<UIItemView>();
				view.Caroussel = this;
				elements.Add(view);
			}
			elements[i].gameObject.SetActive(true);
			elements[i].name = goods[i].id;
			(elements[i] as UIItemView).Item = goods[i];
		}
		for (int i = goods.Count; i < elements.Count; i++)
			elements[i].gameObject.SetActive(false);

		activeElement = goods.Count;
		_stateStep = activeElement > 1 ? 1f / (activeElement - 1) : 1f;
		_angleRange = angleStep * (activeElement - 1);
		_distanceRange = distanceStep * (activeElement - 1);
		_selectedIndex = Mathf.Max(0, goods.IndexOf(goodToOpen));
		goodToOpen = null;

		isSetting = false;
		yield break;
	}

	/// <summary>
	/// The asked type a good is listed under: the most derived one it belongs to, so a pet is not
	/// listed again with the items.
	/// </summary>
	private Type ShownAs(ShopGood good)
	{
		Type shown = null;
		foreach (Type type in types)
		{
			if (type.IsInstanceOfType(good) && (shown == null || shown.IsAssignableFrom(type)))
				shown = type;
		}
		return shown;
	}

	protected override void OnClosed()
	{
		foreach (ShopGood good in goods)
		{
			if (good is Hat)
				SaveGame.SetInt("shopvisit_hat_" + good.id, good.Available ? 1 : 0);
			else if (good is PetItem)
				SaveGame.SetInt("shopvisit_pet_" + good.id, good.Available ? 1 : 0);
		}
		base.OnClosed();
	}

	private void OnBackPressed()
	{
		if (state == EWindowState.opened)
			OnCompleted();
	}
}
