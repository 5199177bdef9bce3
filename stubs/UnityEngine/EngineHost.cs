// The engine stand-in's own host-facing class (no engine name): the example and the tests set the
// folders, register scene builders, build objects as a scene file would, step frames, feed input,
// send messages and list what is on screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		public static float FrameTime = 1f / 30f;
		public static bool DebugBuild;
		public static bool Quiet;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> LoadedScenes = new List<string>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static string persistent;

		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string PersistentFolder
		{
			get
			{
				if (persistent == null) persistent = Path.Combine(Path.GetTempPath(), "game-persistent");
				Directory.CreateDirectory(persistent);
				return persistent;
			}
			set { persistent = value; }
		}

		/// <summary>Destroys every object and starts the clock, input and logs afresh.</summary>
		public static void Reset()
		{
			Engine.Clear(true);
			Time.Reset();
			Input.pendingTap = Input.releaseNext = Input.mouseHeld = false;
			Input.pendingKeys.Clear();
			Input.keysHeld.Clear();
			Input.ResetTouches();
			Input.EndFrame();
			GUI.pendingClick = null;
			GUI.drawn.Clear();
			Resources.Clear();
			scenes.Clear();
			Log.Clear();
			OpenedUrls.Clear();
			LoadedScenes.Clear();
			Application.loadedLevelName = null;
		}

		internal static void Write(string prefix, object message)
		{
			string line = prefix + message;
			lock (Log) Log.Add(line);
			if (!Quiet) Console.WriteLine(line);
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static void BuildScene(string name)
		{
			LoadedScenes.Add(name);
			Action build;
			if (scenes.TryGetValue(name, out build)) build();
			else Write("", "LoadLevel " + name + ": no such scene is built");
		}

		/// <summary>An object not yet in the scene: add components and set their fields, then Activate it.</summary>
		public static GameObject NewObject(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name, true);
			if (parent != null) go.transform.SetParentRaw(parent.transform);
			return go;
		}

		/// <summary>Puts an object built by NewObject into the scene: Awake, then OnEnable, as a loaded scene does.</summary>
		public static GameObject Activate(GameObject root)
		{
			root.Wake();
			return root;
		}

		/// <summary>Sets a serialised field, public or not, as a scene file does.</summary>
		public static void Set(object target, string field, object value)
		{
			Prefab.FindField(target.GetType(), field).SetValue(target, value);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Engine.Frame(FrameTime);
		}

		public static void Wait(float seconds)
		{
			Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
		}

		/// <summary>Runs frames until the condition holds or the real time runs out (downloads run beside the frames); true when it held.</summary>
		public static bool WaitUntil(Func<bool> condition, float seconds = 10)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds) return false;
				Step();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		public static void Tap() { Input.pendingTap = true; }

		public static void Key(string name) { Input.pendingKeys.Add((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }

		public static void ClickGui(string text) { GUI.pendingClick = text; }

		public static IList<string> GuiDrawn { get { return GUI.drawn; } }

		/// <summary>The named active object; NAME#N is the N-th of that name in the order that Look lists them.</summary>
		public static GameObject Find(string name)
		{
			int hash = name.LastIndexOf('#'), n;
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
				return Listed().Select(e => e.go).Where(g => Named(g, name.Substring(0, hash))).ElementAtOrDefault(n - 1);
			return Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && Named(g, name))
				?? GameObject.Find(name);
		}

		private static bool Named(GameObject go, string name) { return go.name == name || go.name == name + "(Clone)"; }

		/// <summary>SendMessage to the named object, as a UI button does.</summary>
		public static bool Press(string objectName, string message, object arg = null)
		{
			GameObject go = Find(objectName);
			if (go == null) { Write("", "press: no active object " + objectName); return false; }
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			return true;
		}

		/// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every active script.</summary>
		public static void SendToAll(string message, object arg = null)
		{
			foreach (GameObject go in Engine.Objects.ToArray())
				if (go && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		public static IList<GameObject> Objects { get { return Engine.Objects.ToList(); } }

		/// <summary>The active objects, each with its scripts' texts, window states, colours, sprites' visibility and frameset and the music, then the GUI buttons drawn.</summary>
		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			foreach ((GameObject go, int depth) in Listed()) Describe(go, depth, sb);
			if (GUI.drawn.Count > 0) sb.AppendLine("GUI: " + string.Join(" ", GUI.drawn));
			return sb.ToString();
		}

		/// <summary>The active objects in the order that Look lists them: each root, then its active children under it, with their depth.</summary>
		private static IEnumerable<(GameObject go, int depth)> Listed()
		{
			foreach (GameObject root in Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToArray())
				foreach ((GameObject go, int depth) e in Listed(root, 0)) yield return e;
		}

		private static IEnumerable<(GameObject go, int depth)> Listed(GameObject go, int depth)
		{
			yield return (go, depth);
			foreach (Transform child in go.transform.children)
				if (child.gameObject.activeSelf) foreach ((GameObject go, int depth) e in Listed(child.gameObject, depth + 1)) yield return e;
		}

		private static void Describe(GameObject go, int depth, StringBuilder sb)
		{
			sb.Append(new string(' ', depth * 2)).Append(go.name);
			foreach (Component c in go.components)
			{
				if (c is Transform) continue;
				sb.Append(" [").Append(c.GetType().Name);
				if (c is Behaviour && !((Behaviour)c).enabled) sb.Append(" disabled");
				foreach (string member in new[] { "text", "state", "alpha", "color", "visible", "animationFrameset", "music" })
				{
					object v = Member(c, member);
					if (v != null) sb.Append(" ").Append(member).Append("=").Append(v is string ? "\"" + v + "\"" : v);
				}
				sb.Append("]");
			}
			sb.AppendLine();
		}

		private static object Member(Component c, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			PropertyInfo p = c.GetType().GetProperty(name, flags);
			if (p != null && p.GetIndexParameters().Length == 0) { try { return p.GetValue(c); } catch { return null; } }
			FieldInfo f = c.GetType().GetField(name, flags);
			return f == null ? null : f.GetValue(c);
		}
	}
}
