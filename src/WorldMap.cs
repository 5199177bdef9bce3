using UnityEngine;
using System.Collections;

/// <summary>
/// The world map: when it starts, its map can be dragged within its bounds and its chain of
/// actions runs; its video buttons play the story videos, the map held still meanwhile.
/// </summary>
public class WorldMap : MonoBehaviour {
	public static WorldMap instance;

	public ScrollableArea map;
	public SimpleAction actions;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Waits a frame so that the map has found its camera.
	/// </summary>
	IEnumerator Start() {
		yield return null;
		map.InitBound();
		map.Interactive = true;
		if(actions != null) {
			actions.DoRecursive(null);
		}
	}

	public void StartVideo(string videoName, TextAsset subtitles) {
		string srt = subtitles != null ? ELRENORVideo.LocalizeSRT(subtitles.text, new ELRENORVideo.LocalizeDel(Localization.Localize)) : null;
		map.Interactive = false;
		ELRENORVideo.Play(videoName, true, srt, new ELRENORVideo.OnReleasedDel(OnVideoReleased));
	}

	private void OnVideoReleased() {
		map.Interactive = true;
	}
}
