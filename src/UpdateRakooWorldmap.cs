using UnityEngine;
using System.Collections;

/// <summary>
/// Rakoo on the world map stands on the furthest unlocked level that has a button among levels
/// (children named by level id); when a further level opens he walks there.
/// </summary>
public class UpdateRakooWorldmap : MonoBehaviour {
	public Transform levels;
	public float moveDuration = 1.5f;

	void Start() {
		Transform level = levels.FindChild(SaveGame.GetString("rakoo_level"));
		if(level != null) {
			transform.localPosition = level.localPosition;
		}
	}

	/// <summary>
	/// True when Rakoo has to move, after starting his walk.
	/// </summary>
	public bool CheckMoveRakoo() {
		string furthest = null;
		foreach(World world in LevelsMgr.WorldList) {
			foreach(Level level in world.levels) {
				if(!level.Locked && levels.FindChild(level.id) != null) {
					furthest = level.id;
				}
			}
		}
		if(furthest == null || furthest == SaveGame.GetString("rakoo_level")) {
			return false;
		}
		SaveGame.SetString("rakoo_level", furthest);
		StartCoroutine(Move(levels.FindChild(furthest).localPosition));
		return true;
	}

	private IEnumerator Move(Vector3 target) {
		Vector3 start = transform.localPosition;
		for(float t = 0; t < moveDuration; t += Time.deltaTime) {
			transform.localPosition = Vector3.Lerp(start, target, t / moveDuration);
			yield return null;
		}
		transform.localPosition = target;
	}
}
