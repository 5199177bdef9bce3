// Stand-in for the native video player plug-in: no picture. Play logs the file; a blank video lasts
// as long as its subtitles (to the end of the last cue; none: it ends at once), and the release
// callback comes on the frame it would end. LocalizeSRT passes each cue's text lines through the delegate.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public static class ELRENORVideo
{
	public delegate string LocalizeDel(string text);

	public delegate void OnReleasedDel();

	public static void Play(string file, bool skippable, string srt, OnReleasedDel onReleased)
	{
		Debug.Log("ELRENORVideo.Play " + file);
		GameObject player = new GameObject("ELRENORVideo " + file);
		UnityEngine.Object.DontDestroyOnLoad(player);
		player.AddComponent<MonoBehaviour>().StartCoroutine(Run(player, Length(srt), onReleased));
	}

	private static IEnumerator Run(GameObject player, float length, OnReleasedDel onReleased)
	{
		yield return new WaitForSeconds(length);
		UnityEngine.Object.Destroy(player);
		if (onReleased != null) onReleased();
	}

	/// <summary>The end of the last cue ("00:00:01,000 --> 00:00:04,500" gives 4.5 s).</summary>
	private static float Length(string srt)
	{
		float end = 0;
		foreach (string line in Lines(srt))
		{
			int arrow = line.IndexOf("-->");
			if (arrow >= 0) end = Math.Max(end, (float)TimeSpan.Parse(line.Substring(arrow + 3).Trim().Replace(',', '.'), CultureInfo.InvariantCulture).TotalSeconds);
		}
		return end;
	}

	private static string[] Lines(string srt)
	{
		return srt == null ? new string[0] : srt.Replace("\r\n", "\n").Split('\n');
	}

	public static string LocalizeSRT(string srt, LocalizeDel localize)
	{
		string[] lines = Lines(srt);
		bool text = false;
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].Trim();
			if (line.Length == 0) text = false;
			else if (line.Contains("-->")) text = true;
			else if (text) lines[i] = localize(line);
		}
		return string.Join("\n", lines);
	}
}
