using UnityEngine;

/// <summary>
/// Plays the game's music by name: a loop, or a piece once followed by the loop queued with
/// PlayMusicLoopNext; a video pauses it. The engine stand-in plays no audio, so a piece played once
/// is over at once and the queued loop follows on the next frame.
/// </summary>
public class MusicMgr : MonoBehaviour
{
	public static MusicMgr Instance;

	[HideInInspector]
	public string music;
	private bool looping;
	private string nextMusic;
	private bool paused;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Update()
	{
		if (!paused && !looping && nextMusic != null)
		{
			PlayMusicLoop(nextMusic, false);
		}
	}

	public void PlayMusicLoop(string name, bool fade)
	{
		music = name;
		looping = true;
		nextMusic = null;
	}

	public void PlayMusicOnce(string name, bool fade)
	{
		music = name;
		looping = false;
		nextMusic = null;
	}

	public void PlayMusicLoopNext(string name, bool fade)
	{
		nextMusic = name;
	}

	public void StopMusic()
	{
		music = null;
		looping = false;
		nextMusic = null;
	}

	public void OnVideoPlay(bool playing)
	{
		paused = playing;
	}
}
