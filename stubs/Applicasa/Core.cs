// Stand-in for the online backend SDK (Applicasa): its core. The backend's state is a folder under
// persistentDataPath (users by name, their balances and goods, uploaded files, pending push
// messages); the currencies and goods it sells come from its own data file, Applicasa/Catalogue.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Applicasa
{
	public static class Core
	{
		private static string openFolder;
		internal static bool initialized;

		internal static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "Applicasa"); }
		}

		public static bool isDoneLoading()
		{
			return Directory.CreateDirectory(Folder).Exists;
		}

		/// <summary>The server's clock (seconds since 1970), 0 while not connected.</summary>
		public static long GetServerTime()
		{
			return Open() ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : 0;
		}

		public static string IAPStatus()
		{
			return "no in-app purchase store on this device";
		}

		/// <summary>True once initialised on the current store folder (a new folder starts afresh).</summary>
		internal static bool Open()
		{
			if (openFolder != Folder)
			{
				openFolder = Folder;
				initialized = false;
				User.current = null;
			}
			return initialized;
		}

		internal static void Start()
		{
			Open();
			Directory.CreateDirectory(Path.Combine(Folder, "users"));
			Directory.CreateDirectory(Path.Combine(Folder, "files"));
			string current = Path.Combine(Folder, "current.txt");
			string name = File.Exists(current) ? File.ReadAllText(current) : null;
			User.current = name != null && File.Exists(UserFile(name)) ? new User(name, Read(UserFile(name))) : new User(null, new Dictionary<string, string>());
			initialized = true;
		}

		internal static void Stop()
		{
			Open();
			initialized = false;
		}

		internal static string UserFile(string name)
		{
			return Path.Combine(Folder, "users", Uri.EscapeDataString(name) + ".txt");
		}

		internal static Dictionary<string, string> Read(string file)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) values[line.Substring(0, eq)] = Uri.UnescapeDataString(line.Substring(eq + 1));
			}
			return values;
		}

		internal static void Write(string file, Dictionary<string, string> values)
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "=" + Uri.EscapeDataString(pair.Value));
			File.WriteAllLines(file, lines);
		}

		/// <summary>The entries of the backend's data file with the given tag.</summary>
		internal static List<XmlElement> Catalogue(string tag)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppContext.BaseDirectory, "Applicasa", "Catalogue.xml"));
			List<XmlElement> list = new List<XmlElement>();
			foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName(tag)) list.Add(e);
			return list;
		}

		internal static Error Fail(string message)
		{
			return new Error { Id = 1, Message = message };
		}
	}
}
