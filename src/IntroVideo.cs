using UnityEngine;

/// <summary>
/// The intro's video object: Intro switches it on once the backend SDK is loaded; it plays the
/// intro video with its localized subtitles, and when the video is released the loading screen
/// opens on the menu.
/// </summary>
public class IntroVideo : MonoBehaviour {
	public string videoName = "Intro.mp4";
	public TextAsset subtitles;

	void OnEnable() {
		string srt = ELRENORVideo.LocalizeSRT(subtitles.text, new ELRENORVideo.LocalizeDel(Localization.Localize));
		ELRENORVideo.Play(videoName, true, srt, new ELRENORVideo.OnReleasedDel(OnVideoReleased));
	}

	private void OnVideoReleased() {
		UILoadingScreen.levelToLoad = "Menu";
		UILoadingScreen.LoadingScreen.Open();
	}
}
