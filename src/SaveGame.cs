using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's key-value save. Save writes every key with the save time to a file in
/// persistentDataPath and keeps the written bytes in lastSaveBytes for the cloud upload;
/// LoadFromLocal reads that file back, NewLoadFromApplicasa reads the same bytes from a download
/// and OldLoadFromApplicasa the older text save (one key=value a line).
/// </summary>
public static class SaveGame
{
	private const string header = "SGB1";

	private static Dictionary<string, string> values = new Dictionary<string, string>();

	public static byte[] lastSaveBytes;

	private static bool loaded = false;

	public static bool Loaded
	{
		get { return loaded; }
	}

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "savegame.sgb"); }
	}

	public static bool HasKey(string key)
	{
		return values.ContainsKey(key);
	}

	public static int GetInt(string key)
	{
		int value;
		return values.ContainsKey(key) && int.TryParse(values[key], out value) ? value : 0;
	}

	public static void SetInt(string key, int value)
	{
		values[key] = value.ToString();
	}

	public static string GetString(string key)
	{
		return values.ContainsKey(key) ? values[key] : string.Empty;
	}

	public static void SetString(string key, string value)
	{
		values[key] = value;
	}

	/// <summary>
	/// Forgets every key (a new game); the file keeps the last save until the next Save.
	/// </summary>
	public static void DeleteAll()
	{
		values.Clear();
	}

	public static bool Save()
	{
		try
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
			writer.Write(header);
			writer.Write(DateTime.UtcNow.Ticks);
			writer.Write(values.Count);
			foreach (KeyValuePair<string, string> pair in values)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
			writer.Flush();
			
			byte[] bytes = stream.ToArray();
			File.WriteAllBytes(FilePath, bytes);
			lastSaveBytes = bytes;
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("SaveGame : " + e.Message);
			lastSaveBytes = null;
			return false;
		}
	}

	/// <summary>
	/// Reads the local save; with none (a first launch) or an unreadable one the game starts empty.
	/// </summary>
	public static void LoadFromLocal()
	{
		values = new Dictionary<string, string>();
		if (File.Exists(FilePath) && !Read(File.ReadAllBytes(FilePath)))
			Debug.LogError("SaveGame : local save could not be read");
		loaded = true;
	}

	public static void NewLoadFromApplicasa(byte[] bytes)
	{
		values = new Dictionary<string, string>();
		if (!Read(bytes))
			Debug.LogError("SaveGame : downloaded save could not be read");
		loaded = true;
	}

	public static void OldLoadFromApplicasa(byte[] bytes)
	{
		values = new Dictionary<string, string>();
		foreach (string line in Encoding.UTF8.GetString(bytes).Split('\n'))
		{
			int separator = line.IndexOf('=');
			if (separator > 0)
				values[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
		}
		loaded = true;
	}

	/// <summary>
	/// When the local save was written, in local time; DateTime.MinValue when there is none.
	/// </summary>
	public static DateTime GetLocalSaveTime()
	{
		try
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(FilePath), Encoding.UTF8))
			{
				if (reader.ReadString() == header)
					return new DateTime(reader.ReadInt64(), DateTimeKind.Utc).ToLocalTime();
			}
		}
		catch (Exception)
		{
		}
		return DateTime.MinValue;
	}

	private static bool Read(byte[] bytes)
	{
		try
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
			if (reader.ReadString() != header)
				return false;
			reader.ReadInt64();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = reader.ReadString();
				values[key] = reader.ReadString();
			}
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
