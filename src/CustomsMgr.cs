using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Applicasa;

/// <summary>
/// Catalogue of the customs (the hats of xml/hats) and the hat the heroine wears, kept in the save.
/// </summary>
public static class CustomsMgr
{
	private static List<Custom> customs;

	public static List<Custom> Customs
	{
		get
		{
			if (customs == null)
				LoadCustoms();
			return customs;
		}
	}

	public static Custom GetCustomById(string id)
	{
		return Customs.Find(delegate(Custom custom) { return custom.id == id; });
	}

	public static Hat EquipedHat
	{
		get { return GetCustomById(SaveGame.GetString("equiped_hat")) as Hat; }
		set { SaveGame.SetString("equiped_hat", value != null ? value.id : string.Empty); }
	}

	/// <summary>
	/// Binds each backend good to the custom of the same id; one the backend says is owned and the
	/// save does not is restored.
	/// </summary>
	public static void LoadFromApplicasa(VirtualGood[] goods)
	{
		foreach (VirtualGood good in goods)
		{
			Custom custom = GetCustomById(good.VirtualGoodTitle);
			if (custom == null)
			{
				Debug.Log("Custom NOT FOUND : " + good.VirtualGoodTitle);
				continue;
			}
			custom.virtualGood = good;
			if (good.VirtualGoodUserInventory > 0 && !custom.Bought)
				custom.Restore();
		}
	}

	private static void LoadCustoms()
	{
		customs = new List<Custom>();
		TextAsset txt = Resources.Load("xml/hats") as TextAsset;
		if (txt == null)
		{
			Debug.LogWarning("Hats xml File not found");
			return;
		}
		XmlDocument xDoc = new XmlDocument();
		xDoc.XmlResolver = null;
		xDoc.LoadXml(txt.text);

		foreach (XmlElement node in xDoc.DocumentElement.ChildNodes.OfType<XmlElement>())
		{
			Hat hat = new Hat();
			hat.id = node.GetAttribute("id");
			hat.Currency = (ECurrency)Enum.Parse(typeof(ECurrency), node.GetAttribute("currency"), true);
			hat.Price = float.Parse(node.GetAttribute("price"));
			hat.levelRequiered = int.Parse(node.GetAttribute("level"));
			customs.Add(hat);
		}
	}
}
