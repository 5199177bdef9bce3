// Stand-in for the game engine's immediate-mode GUI (GUI, GUILayout): nothing is drawn; each pass
// records what was asked for, and a Button returns true on the pass after the host clicked its text.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle { }
	public class Event { }
	public class GUILayoutOption { }

	public static class GUI
	{
		internal static List<string> drawing = new List<string>(), drawn = new List<string>();
		internal static string pendingClick, clicking;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;

		internal static void EndFrame() { drawn = drawing; }

		internal static void BeginFrame()
		{
			drawing = new List<string>();
			clicking = pendingClick;
			pendingClick = null;
		}

		internal static bool Clicked(string text)
		{
			drawing.Add("[" + text + "]");
			if (clicking == null || clicking != text) return false;
			clicking = null;
			return true;
		}

		/// <summary>
		/// The rect and style are ignored, so a click matches by text alone and only the first
		/// button with that text in a pass gets it, while Unity tests the mouse against the rect.
		/// </summary>
		public static bool Button(Rect r, string text) { return Clicked(text); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Clicked(text); }
		public static void Box(Rect r, string text) { if (!string.IsNullOrEmpty(text)) drawing.Add(text); }
		public static void Label(Rect r, string text) { drawing.Add(text); }
		public static void Label(Rect r, string text, GUIStyle style) { drawing.Add(text); }
		public static void DrawTexture(Rect r, Texture t) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.drawing.Add(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
		public static void BeginArea(Rect r) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption(); }
	}
}
