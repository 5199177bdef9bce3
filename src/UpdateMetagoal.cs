using UnityEngine;

/// <summary>
/// A metagoal picture on the world map: shown in white once its level's completion has been
/// displayed; a level newly completed unlocks it with its fade and effect.
/// </summary>
public class UpdateMetagoal : MonoBehaviour {
	public MetagoalElement metagoal;

	void Start() {
		metagoal.Init();
	}

	/// <summary>
	/// True when the metagoal has just been unlocked, after starting its unlock.
	/// </summary>
	public bool CheckUnlock() {
		Level level = LevelsMgr.GetLevelById(metagoal.levelID);
		if(level == null || !level.Completed || level.CompletionDisplayed) {
			return false;
		}
		level.CompletionDisplayed = true;
		StartCoroutine(metagoal.Unlock());
		return true;
	}
}
