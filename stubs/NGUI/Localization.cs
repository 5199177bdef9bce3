// Stand-in for the UI widget library's Localization: reads the language file
// Resources/Localization/<language>.txt ("key = value" lines); a missing key gives the key back.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	private static Dictionary<string, string> values;
	private static string loaded;
	public static string language = "English";

	public static string Localize(string key)
	{
		if (values == null || loaded != language)
		{
			values = new Dictionary<string, string>();
			loaded = language;
			TextAsset file = Resources.Load("Localization/" + language, typeof(TextAsset)) as TextAsset;
			if (file != null)
				foreach (string line in file.text.Split('\n'))
				{
					int eq = line.IndexOf('=');
					if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
				}
		}
		string value;
		return values.TryGetValue(key, out value) ? value : key;
	}
}
