using System;
using System.Xml;

/// <summary>
/// What an achievement or a mission gives. GetRewardFromXml builds one from an element of
/// xml/achievements or xml/missions named after its kind: flower and diamond (value), level (id),
/// world (id), video (id), booster (id), consumable (id, quantity).
/// </summary>
public class Reward
{
	/// <summary>
	/// The text shown with the reward.
	/// </summary>
	public virtual string description
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// The name of the reward's sprite.
	/// </summary>
	public virtual string icon
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// Gives the reward.
	/// </summary>
	public virtual void OnReward()
	{
	}

	/// <summary>
	/// An unknown kind or a missing attribute throws.
	/// </summary>
	public static Reward GetRewardFromXml(XmlNode node)
	{
		XmlElement element = (XmlElement)node;
		switch (element.Name)
		{
			case "flower":
				return new FlowerReward(int.Parse(element.Attributes["value"].Value));
			case "diamond":
				return new DiamondReward(int.Parse(element.Attributes["value"].Value));
			case "level":
				return new LevelUnlockReward(element.Attributes["id"].Value);
			case "world":
				return new WorldUnlockReward(element.Attributes["id"].Value);
			case "video":
				return new VideoUnlockReward(element.Attributes["id"].Value);
			case "booster":
				return new BoosterReward(element.Attributes["id"].Value);
			case "consumable":
				return new ConsumableReward(element.Attributes["id"].Value, int.Parse(element.Attributes["quantity"].Value));
		}
		throw new ArgumentException("Unknown reward : " + element.Name);
	}
}
