using UnityEngine;

/// <summary>
/// A level's button on the world map: its state child shows the level locked, open or completed;
/// a level newly unlocked plays its unlock once.
/// </summary>
public class UpdateLevelWorldMap : MonoBehaviour {
	public string levelID;
	public SimpleUIStateSelector state;

	void Start() {
		Refresh();
	}

	private void Refresh() {
		Level level = LevelsMgr.GetLevelById(levelID);
		state.State = level.Locked ? "locked" : level.Completed ? "completed" : "open";
	}

	/// <summary>
	/// True when the level has just been unlocked, after starting its unlock.
	/// </summary>
	public bool CheckUnlock() {
		Level level = LevelsMgr.GetLevelById(levelID);
		Refresh();
		if(level.Locked || level.UnlockDisplayed) {
			return false;
		}
		level.UnlockDisplayed = true;
		state.State = "unlock";
		new OTSound("world_map_unlock_level");
		return true;
	}
}
