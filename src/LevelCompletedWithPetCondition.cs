using UnityEngine;

/// <summary>
/// Counts levels won with the pet petID in the run and completes once the count reaches objectif.
/// </summary>
public class LevelCompletedWithPetCondition : AchievementCondition
{
	private string petID;

	public LevelCompletedWithPetCondition(int value, string petID)
	{
		objectif = value;
		this.petID = petID;
	}

	public override void Register()
	{
		LevelsMgr.EventLevelCompleted += OnLevelCompleted;
	}

	public override void Unregister()
	{
		LevelsMgr.EventLevelCompleted -= OnLevelCompleted;
	}

	private void OnLevelCompleted(Level level)
	{
		PetSprite pet = Object.FindObjectOfType<PetSprite>();
		if (pet != null && pet.id == petID)
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
