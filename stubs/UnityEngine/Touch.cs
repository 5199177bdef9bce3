// Stand-in for the game engine's touch input (Input.touches, touchCount, Touch, TouchPhase): the host feeds one
// phase a finger a frame; a finger down stays Stationary until it moves or lifts.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static partial class Input
	{
		internal static readonly List<Touch> pendingTouches = new List<Touch>();
		private static Touch[] current = new Touch[0];

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }

		internal static void ResetTouches() { pendingTouches.Clear(); current = new Touch[0]; }

		/// <summary>Lifted fingers go; each finger takes its next fed phase, the others stay Stationary.</summary>
		internal static void NextTouches()
		{
			List<Touch> next = new List<Touch>();
			foreach (Touch t in current)
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
					next.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
			foreach (Touch fed in pendingTouches.ToArray())
			{
				int i = next.FindIndex(t => t.fingerId == fed.fingerId);
				if (i >= 0 && next[i].phase != TouchPhase.Stationary) continue;
				pendingTouches.Remove(fed);
				Touch touch = fed;
				if (i >= 0) { touch.deltaPosition = fed.position - next[i].position; next[i] = touch; }
				else next.Add(touch);
			}
			current = next.ToArray();
		}
	}

	public static partial class EngineHost
	{
		/// <summary>Feeds a finger's phase at a screen position; several calls play out one a frame.</summary>
		public static void Touch(TouchPhase phase, Vector2 position, int finger = 0)
		{
			Input.pendingTouches.Add(new UnityEngine.Touch { fingerId = finger, position = position, phase = phase });
		}
	}
}
