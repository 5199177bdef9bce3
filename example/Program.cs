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
			string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			switch (w[0])
			{
				case "wait": EngineHost.Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
				case "tap": EngineHost.Tap(); EngineHost.Step(2); break;
				case "key": EngineHost.Key(w[1]); EngineHost.Step(2); break;
				case "touch": EngineHost.Touch((TouchPhase)Enum.Parse(typeof(TouchPhase), w[1], true), new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture))); EngineHost.Step(); break;
				case "press": EngineHost.Press(w[1], w[2], w.Length > 3 ? Arg(w[3]) : null); EngineHost.Step(); break;
				case "gui": EngineHost.ClickGui(line.Trim().Substring(4)); EngineHost.Step(); break;
				case "scene": Application.LoadLevel(w[1]); EngineHost.Step(); break;
				case "look": Console.Write(EngineHost.Look()); break;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
	}

	static object Arg(string s)
	{
		bool b; float f;
		if (bool.TryParse(s, out b)) return b;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return s.Contains(".") ? (object)f : (int)f;
		return s;
	}
}
