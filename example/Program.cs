/*
 * Boots the game's scenes from the command line, then reads one command per line from standard
 * input and runs it. Most commands step the host one or two frames after acting, so their effects
 * show before the next line. The first argument names the scene to load, defaulting to
 * Scenes.Start. A second argument of "debug" turns on the debug build.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>The host: boots the engine stand-in, builds a scene and reads commands from standard input.</summary>
public static class Program
{
	public static void Main(string[] args)
	{
		EngineHost.PersistentFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-example");
		Scenes.Register();
		EngineHost.DebugBuild = args.Length > 1 && args[1] == "debug";
		Application.LoadLevel(args.Length > 0 ? args[0] : Scenes.Start);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Splits into at most four words, so the last word keeps any spaces.
			string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			switch (w[0])
			{
				case "wait": EngineHost.Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
				case "tap": EngineHost.Tap(); EngineHost.Step(2); break;
				case "key": EngineHost.Key(w[1]); EngineHost.Step(2); break;
				case "touch": EngineHost.Touch((TouchPhase)Enum.Parse(typeof(TouchPhase), w[1], true), new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture))); EngineHost.Step(); break;
				case "press": EngineHost.Press(w[1], w[2], w.Length > 3 ? Arg(w[3]) : null); EngineHost.Step(); break;
				case "collide": Collide(w[1], w.Length > 2 ? w[2] : "Selrorix"); EngineHost.Step(); break;
				// Trimming and skipping "gui " keeps the whole label, spaces included.
				case "gui": EngineHost.ClickGui(line.Trim().Substring(4)); EngineHost.Step(); break;
				case "scene": Application.LoadLevel(w[1]); EngineHost.Step(); break;
				case "look": Console.Write(EngineHost.Look()); break;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
	}

	/// <summary>Stands for a collision, which the engine stand-in has no physics to find: the named object's sprite is told that the other (by default the heroine) hit it.</summary>
	public static void Collide(string name, string other)
	{
		GameObject go = EngineHost.Find(name), by = EngineHost.Find(other);
		OTObject sprite = go == null ? null : go.GetComponent<OTObject>();
		if (sprite == null || sprite.onCollision == null || by == null) Console.WriteLine("collide: no collision to tell between " + name + " and " + other);
		else sprite.onCollision(by.GetComponent<Collider>());
	}

	/// <summary>
	/// Tries bool, then number. "3" gives int 3, "2.5" gives float 2.5, and "1e3" has no dot, so it
	/// gives int 1000. Anything else stays a string.
	/// </summary>
	static object Arg(string s)
	{
		bool b; float f;
		if (bool.TryParse(s, out b)) return b;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return s.Contains(".") ? (object)f : (int)f;
		return s;
	}
}
