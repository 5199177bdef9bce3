/*
 * Lazily builds two static catalogues from XML text assets under Resources. The first read of
 * ItemsList or Purchases loads that list. Elements of xml/items become items, and those named pet
 * become pets. Elements of xml/purchases become a purchase kind chosen by their type attribute.
 * LoadFromApplicasa should run after items exist, since it only attaches backend goods to items
 * already listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Applicasa;

/// <summary>
/// Catalogue of the consumable items and pets read from xml/items, and of the shop's purchases
/// paid in in-game currency (lives and currency packs) that xml/purchases holds beside the ones
/// PurchaseMgr builds.
/// </summary>
public static class ItemsMgr
{
	/// <summary>
	/// Null until the first read through ItemsList. A load that finds no file still leaves an empty
	/// list, so the XML is never read again.
	/// </summary>
	private static List<Item> items;
	private static List<Purchase> purchases;

	public static List<Item> ItemsList
	{
		get
		{
			if (items == null)
				LoadItems();
			return items;
		}
	}

	public static List<Purchase> Purchases
	{
		get
		{
			if (purchases == null)
				LoadPurchases();
			return purchases;
		}
	}

	public static Item GetItemById(string id)
	{
		return ItemsList.Find(delegate(Item item) { return item.id == id; });
	}

	/// <summary>
	/// Binds each backend good to the item of the same id.
	/// </summary>
	public static void LoadFromApplicasa(VirtualGood[] goods)
	{
		foreach (VirtualGood good in goods)
		{
			// The backend title must equal an item id from xml/items. A good with no match is only
			// logged.
			Item item = GetItemById(good.VirtualGoodTitle);
			if (item != null)
				item.virtualGood = good;
			else
				Debug.Log("Item NOT FOUND : " + good.VirtualGoodTitle);
		}
	}

	private static XmlElement LoadXml(string path)
	{
		TextAsset txt = Resources.Load(path) as TextAsset;
		if (txt == null)
		{
			Debug.LogWarning(path + " xml File not found");
			return null;
		}
		XmlDocument xDoc = new XmlDocument();
		// Without a resolver, the parser fetches no external DTD or entity that the text refers
		// to.
		xDoc.XmlResolver = null;
		xDoc.LoadXml(txt.text);
		return xDoc.DocumentElement;
	}

	private static void LoadItems()
	{
		items = new List<Item>();
		XmlElement root = LoadXml("xml/items");
		if (root == null)
			return;

		foreach (XmlElement node in root.ChildNodes.OfType<XmlElement>())
		{
			// Only an element named pet gets the level and recharge attributes read below. Any
			// other element name makes a plain Item.
			Item item = node.Name == "pet" ? new PetItem() : new Item();
			item.id = node.GetAttribute("id");
			// Currency names match regardless of case. A missing or unknown name throws and ends
			// the load, keeping the items added so far.
			item.Currency = (ECurrency)Enum.Parse(typeof(ECurrency), node.GetAttribute("currency"), true);
			item.Price = float.Parse(node.GetAttribute("price"));
			item.defaultQuantity = int.Parse(node.GetAttribute("quantity"));
			if (item is PetItem)
			{
				((PetItem)item).levelRequiered = node.GetAttribute("level");
				((PetItem)item).rechargeTime = int.Parse(node.GetAttribute("recharge"));
			}
			items.Add(item);
		}
	}

	private static void LoadPurchases()
	{
		purchases = new List<Purchase>();
		XmlElement root = LoadXml("xml/purchases");
		if (root == null)
			return;

		foreach (XmlElement node in root.ChildNodes.OfType<XmlElement>())
		{
			Purchase p;
			// Unknown types reach the continue, so every node that gets past the switch has p set.
			switch (node.GetAttribute("type"))
			{
				case "lives":
					p = new RechageLivesPurchase();
					break;
				case "maxlives":
					p = new UpgradeLivesPurchase { _maxLives = int.Parse(node.GetAttribute("maxlives")) };
					break;
				case "exchange":
					// The offered currency and quantity come from the node's first child, which
					// the cast requires to be an element.
					XmlElement offer = (XmlElement)node.FirstChild;
					p = new CurrencyPurchase
					{
						offeredCurrency = (ECurrency)Enum.Parse(typeof(ECurrency), offer.GetAttribute("currency"), true),
						offeredQuantity = int.Parse(offer.GetAttribute("quantity"))
					};
					break;
				default:
					continue;
			}
			// These fields are shared by all three kinds and read from the purchase element
			// itself.
			p.id = node.GetAttribute("id");
			p.Currency = (ECurrency)Enum.Parse(typeof(ECurrency), node.GetAttribute("currency"), true);
			p.Price = float.Parse(node.GetAttribute("price"));
			p.productId = node.GetAttribute("productid");
			p.amazonId = node.GetAttribute("amazonid");
			purchases.Add(p);
		}
	}
}
