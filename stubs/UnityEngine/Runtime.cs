// Stand-in for the game engine's runtime services: Time, Input, Screen, Application (scenes built by
// the host), Debug, Resources (read from the resources folder), PlayerPrefs (a file), textures,
// cameras and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			time += deltaTime;
			Input.BeginFrame();
		}

		internal static void Reset() { deltaTime = 0; time = 0; frameCount = 0; timeScale = 1; }
	}

	public enum KeyCode { Escape }

	public static partial class Input
	{
		internal static bool pendingTap, releaseNext, mouseDown, mouseHeld;
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();

		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool anyKey { get { return keysHeld.Count > 0 || mouseHeld; } }

		internal static void BeginFrame()
		{
			if (pendingTap) { mouseDown = mouseHeld = true; pendingTap = false; releaseNext = true; }
			else if (releaseNext) { mouseHeld = false; releaseNext = false; }
			foreach (KeyCode k in keysHeld) keysUp.Add(k);
			keysHeld.Clear();
			foreach (KeyCode k in pendingKeys) keysHeld.Add(k);
			pendingKeys.Clear();
			NextTouches();
		}

		internal static void EndFrame() { mouseDown = false; keysUp.Clear(); }
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static bool sleepTimeout;
	}

	public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1 : 0; } }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get { return EngineHost.PersistentFolder; } }
		public static string dataPath { get { return Path.GetDirectoryName(EngineHost.ResourcesFolder); } }
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name)
		{
			Engine.Clear(false);
			loadedLevelName = name;
			EngineHost.BuildScene(name);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadLevel(name);
			return new AsyncOperation { isDone = true };
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); EngineHost.OpenedUrls.Add(url); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }
		public static void Log(object message) { EngineHost.Write("", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { EngineHost.Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { EngineHost.Write("Error: ", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { EngineHost.Write("Exception: ", e); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>A blank placeholder: the art is left out.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public static class Resources
	{
		private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string leaf = Path.GetFileName(path);
			string file = Path.Combine(Folder(Path.GetDirectoryName(path)), leaf);
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(256, 256) { name = leaf };
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in new[] { ".xml", ".txt", ".bytes" })
					if (File.Exists(file + ext)) return new TextAsset { name = leaf, text = File.ReadAllText(file + ext) };
			if (File.Exists(file + ".prefab"))
			{
				GameObject template;
				if (!prefabs.TryGetValue(path, out template) || !template) prefabs[path] = template = Prefab.Read(file + ".prefab");
				if (type.IsAssignableFrom(typeof(GameObject))) return template;
				return template.GetComponent(type);
			}
			return null;
		}

		/// <summary>The folder of a resource path; like the engine's, its names are matched without regard to case.</summary>
		private static string Folder(string path)
		{
			string folder = EngineHost.ResourcesFolder;
			foreach (string name in path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string next = Path.Combine(folder, name);
				if (!Directory.Exists(next) && Directory.Exists(folder))
					next = Directory.GetDirectories(folder).FirstOrDefault(d => string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase)) ?? next;
				folder = next;
			}
			return folder;
		}

		internal static void Clear() { prefabs.Clear(); }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(EngineHost.PersistentFolder, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { string v; return Values.TryGetValue(key, out v) ? v : def; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { int i; return int.TryParse(GetString(key, null), out i) ? i : def; }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.PersistentFolder);
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value ?? "")));
		}
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = Color.gray;
	}

	public partial class Camera : Behaviour
	{
		public float orthographicSize = 1;
		public bool orthographic = true;
		public int cullingMask = -1;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public float depth;

		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }
	}

	public static class LayerMask
	{
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
	}

	public class Collider : Behaviour { }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string s) { } }
}
