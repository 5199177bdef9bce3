using System;

/// <summary>
/// A pet taken into a run. It becomes available once its required level is completed; using it
/// takes one from its stock, and an empty stock refills to the default after the recharge time.
/// Used in a run, its prefab (Prefabs/Pet/id) joins the run beside the heroine.
/// </summary>
public class PetItem : Item
{
	/// <summary>
	/// Id of the level whose completion makes the pet available.
	/// </summary>
	public string levelRequiered;
	public int rechargeTime;

	public PetItem()
	{
		category = EGoodCategories.pet;
	}

	public override bool Available
	{
		get
		{
			Level level = LevelsMgr.GetLevelById(levelRequiered);
			return level == null || level.Completed;
		}
	}

	public override string Requirement
	{
		get { return levelRequiered; }
	}

	public override string RequirementIcon
	{
		get { return "icon_level"; }
	}

	private DateTime RechargedTime
	{
		get { return SaveGame.HasKey("pet_" + id + "_recharged") ? new DateTime(long.Parse(SaveGame.GetString("pet_" + id + "_recharged")), DateTimeKind.Utc) : DateTime.MinValue; }
		set { SaveGame.SetString("pet_" + id + "_recharged", value.Ticks.ToString()); }
	}

	public override int Quantity
	{
		get
		{
			if (base.Quantity == 0 && DateTime.UtcNow >= RechargedTime)
				base.Quantity = defaultQuantity;
			return base.Quantity;
		}
		set { base.Quantity = value; }
	}

	/// <summary>
	/// Seconds until the empty stock refills, 0 when the pet is not recharging.
	/// </summary>
	public int SecondsToRecharged
	{
		get { return Quantity > 0 ? 0 : (int)Math.Ceiling((RechargedTime - DateTime.UtcNow).TotalSeconds); }
	}

	public override void Use()
	{
		base.Use();
		if (base.Quantity == 0)
			RechargedTime = DateTime.UtcNow.AddSeconds(rechargeTime);
		Join();
	}

	/// <summary>
	/// The free pet offered at the start of a run: taken without touching the stock.
	/// </summary>
	public void UseForFree()
	{
		Join();
	}

	private void Join()
	{
		if (SelrorixGlobal.KGO != null)
			UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Pet/" + id));
	}
}
