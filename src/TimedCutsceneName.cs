/*
 * Serializable pair of an integer distance and a cutscene name string.
 */
using System;
using UnityEngine;

[Serializable]
public class TimedCutsceneName {
	public int distance = 0;
	

	public string cutsceneName;
}
