/*
 * Keeps one reference count per name in four dictionaries (types, sheets, animations, textures),
 * and Use and Release share them, so only the first use and the last release of a name do real
 * work. Registering a type adds a count to each sheet and animation its xml entry names, and
 * unregistering releases the same lists, so the two calls must pair. Work that needs a
 * MonoBehaviour goes through a hidden instance created on first need, whose Update fills the
 * texture and sheet caches for names that are counted but not yet cached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Loads by name the sprite sheets, animations and textures that the sprites use, counting their
/// users: a name is unloaded when its last user releases it. A script type registered with
/// RegisterType loads the sheets and animations that xml/spritesheets lists for it. Animations are
/// read at once and handed to OT; sheets and textures arrive on the next frame, which raises
/// EventTextureLoaded for each new texture and EventSpriteSheetsLoaded after sheets were asked for.
/// </summary>
public class SpriteSheetMgr : MonoBehaviour
{
	public delegate void voidDelegate();
	public delegate void stringDelegate(string name);

	public static event voidDelegate EventSpriteSheetsLoaded;
	public static event stringDelegate EventTextureLoaded;

	private static Dictionary<string, int> _typeUsers = new Dictionary<string, int>();
	private static Dictionary<string, int> _sheetUsers = new Dictionary<string, int>();
	private static Dictionary<string, int> _animationUsers = new Dictionary<string, int>();
	private static Dictionary<string, int> _textureUsers = new Dictionary<string, int>();
	private static Dictionary<string, Texture2D> _sheets = new Dictionary<string, Texture2D>();
	private static Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();
	private static bool _sheetsAsked;
	private static XmlElement _data;
	private static SpriteSheetMgr _instance;

	#region Sheets, animations, textures

	public static void RegisterType(Type type)
	{
		// Only the first registration of a type name reads its entry; later ones just raise the
		// count.
		if (Use(_typeUsers, type.Name))
		{
			XmlElement entry = TypeEntry(type);
			if (entry != null)
			{
				foreach (string sheet in Names(entry, "sheets")) LoadSpriteSheet(sheet);
				foreach (string animation in Names(entry, "animations")) LoadAnimation(animation);
			}
		}
		// Runs even for a repeat registration, so the sprite that registers also sees
		// EventSpriteSheetsLoaded on the next frame.
		AskSheets();
	}

	public static void UnregisterType(Type type)
	{
		// Only the last release unloads; a name never registered releases nothing, because Release
		// returns false for an unknown name.
		if (Release(_typeUsers, type.Name))
		{
			XmlElement entry = TypeEntry(type);
			if (entry != null)
			{
				foreach (string sheet in Names(entry, "sheets")) UnloadSpriteSheet(sheet);
				foreach (string animation in Names(entry, "animations")) UnloadAnimation(animation);
			}
		}
	}

	public static void LoadSpriteSheet(string name)
	{
		Use(_sheetUsers, name);
		AskSheets();
	}

	public static bool IsSpriteSheetLoaded(string name)
	{
		// True as soon as a user is counted, even before Update has put the texture in _sheets.
		return _sheetUsers.ContainsKey(name);
	}

	public static void UnloadSpriteSheet(string name)
	{
		if (Release(_sheetUsers, name)) _sheets.Remove(name);
	}

	public static void LoadAnimation(string name)
	{
		if (!Use(_animationUsers, name)) return;
		XmlElement animation = (XmlElement)Data().SelectSingleNode("animation[@name='" + name + "']");
		if (animation == null)
		{
			Debug.LogWarning("SpriteSheetMgr : no animation " + name);
			return;
		}
		// Framesets follow one another in the animation's frames.
		List<OTAnimationFrameset> framesets = new List<OTAnimationFrameset>();
		// Start frames add up: framesets of 4 and then 6 frames start at frames 0 and 4.
		int frame = 0;
		foreach (XmlElement frameset in animation.SelectNodes("frameset"))
		{
			int frames = int.Parse(frameset.GetAttribute("frames"));
			// A frameset's own fps overrides the animation's; InvariantCulture makes "12.5" parse
			// the same under every device locale.
			string fps = frameset.HasAttribute("fps") ? frameset.GetAttribute("fps") : animation.GetAttribute("fps");
			framesets.Add(new OTAnimationFrameset(frameset.GetAttribute("name"), frame, frames, float.Parse(fps, CultureInfo.InvariantCulture)));
			frame += frames;
		}
		OT.AddAnimation(new OTAnimation(name, framesets.ToArray()));
	}

	public static void UnloadAnimation(string name)
	{
		if (Release(_animationUsers, name)) OT.RemoveAnimation(name);
	}

	/// <summary>The texture once loaded, else null.</summary>
	public static Texture2D GetTexture(string name)
	{
		Texture2D texture;
		return _textures.TryGetValue(name, out texture) ? texture : null;
	}

	public static void LoadTexture(string name)
	{
		Use(_textureUsers, name);
		Instance();
	}

	public static void UnloadTexture(string name)
	{
		if (Release(_textureUsers, name)) _textures.Remove(name);
	}

	#endregion

	#region Loading on the next frame

	void Update()
	{
		// Iterates a copy of the keys because an EventTextureLoaded handler may call LoadTexture
		// and add a name. A null load is still stored, so that name is not retried.
		foreach (string name in new List<string>(_textureUsers.Keys))
		{
			if (_textures.ContainsKey(name)) continue;
			_textures[name] = (Texture2D)Resources.Load("Textures/" + name, typeof(Texture2D));
			if (EventTextureLoaded != null) EventTextureLoaded(name);
		}
		if (_sheetsAsked)
		{
			// Cleared before the loop, so a handler that asks for sheets again during the event is
			// served on the following frame.
			_sheetsAsked = false;
			foreach (string name in _sheetUsers.Keys)
				if (!_sheets.ContainsKey(name)) _sheets[name] = (Texture2D)Resources.Load("SpriteSheets/" + name, typeof(Texture2D));
			if (EventSpriteSheetsLoaded != null) EventSpriteSheetsLoaded();
		}
	}

	private static void AskSheets()
	{
		_sheetsAsked = true;
		Instance();
	}

	private static void Instance()
	{
		// Unity's bool test also treats a destroyed instance as missing, so a new one is made.
		if (_instance) return;
		GameObject go = new GameObject("SpriteSheetMgr");
		// Outlives scene loads, so the caches keep filling across scenes.
		DontDestroyOnLoad(go);
		_instance = go.AddComponent<SpriteSheetMgr>();
	}

	#endregion

	#region Counts and data

	/// <summary>Counts one more user; true for the first.</summary>
	private static bool Use(Dictionary<string, int> users, string name)
	{
		int count;
		// An unknown name leaves count at 0, so it is stored as 1 and reported as the first.
		users.TryGetValue(name, out count);
		users[name] = count + 1;
		return count == 0;
	}

	/// <summary>Counts one user less; true when that was the last.</summary>
	private static bool Release(Dictionary<string, int> users, string name)
	{
		int count;
		if (!users.TryGetValue(name, out count)) return false;
		// From a count of 2 the name stays at 1; from 1 it is removed, so a later Use reports it
		// as the first again.
		if (count > 1)
		{
			users[name] = count - 1;
			return false;
		}
		users.Remove(name);
		return true;
	}

	private static XmlElement Data()
	{
		if (_data == null)
		{
			XmlDocument xDoc = new XmlDocument();
			// With no resolver, external DTDs or entities named in the xml are not fetched.
			xDoc.XmlResolver = null;
			xDoc.LoadXml(((TextAsset)Resources.Load("xml/spritesheets")).text);
			_data = xDoc.DocumentElement;
		}
		return _data;
	}

	private static XmlElement TypeEntry(Type type)
	{
		return (XmlElement)Data().SelectSingleNode("type[@name='" + type.Name + "']");
	}

	private static string[] Names(XmlElement entry, string attribute)
	{
		// "a,,b" gives a and b; an empty or missing attribute gives no names.
		return entry.GetAttribute(attribute).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
	}

	#endregion
}
