using UnityEngine;

/// <summary>
/// Adds the meters of each run made with the pet petID and wearing the hat customID, and completes
/// once the total reaches objectif.
/// </summary>
public class DistancePetAndCustomCondition : AchievementCondition
{
	private string customID;
	private string petID;

	public DistancePetAndCustomCondition(int value, string customID, string petID)
	{
		objectif = value;
		this.customID = customID;
		this.petID = petID;
	}

	public override void Register()
	{
		SelrorixGlobal.EventGameEnd += OnGameEnd;
	}

	public override void Unregister()
	{
		SelrorixGlobal.EventGameEnd -= OnGameEnd;
	}

	private void OnGameEnd()
	{
		Hat hat = CustomsMgr.EquipedHat;
		PetSprite pet = Object.FindObjectOfType<PetSprite>();
		if (hat != null && hat.id == customID && pet != null && pet.id == petID)
		{
			Progress += SelrorixGlobal.KGO.Distance;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
