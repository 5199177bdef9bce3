using UnityEngine;

/// <summary>
/// Counts levels won with the heart pet in the run and completes once the count reaches objectif.
/// </summary>
public class CompleteStageWithHeartCondition : AchievementCondition
{
	public CompleteStageWithHeartCondition(int value)
	{
		objectif = value;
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
		if (pet != null && pet.id == "pet_heart")
		{
			Progress++;

			if (Progress >= objectif)
			{
				Completed();
			}
		}
	}
}
