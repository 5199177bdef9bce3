// Stand-in for the UI widget library's atlas and font objects (NGUI UIAtlas, UIFont): no textures or
// glyphs; an atlas or font registers itself with the game's UIAtlasManager when it wakes and
// unregisters when destroyed.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	void Awake()
	{
		name = name.Replace("(Clone)", "");
		UIAtlasManager.RegisterAtlas(this);
	}

	void OnDestroy() { UIAtlasManager.UnregisterAtlas(this); }
}

public class UIFont : MonoBehaviour
{
	public string fontName;
	public string mAtlasName;
	public bool registerAtlas = true;
	public Font dynamicFont;

	void Awake()
	{
		UIAtlasManager.RegisterFont(this);
		UIAtlasManager.RegisterFontAtlas(this);
	}

	void OnDestroy()
	{
		UIAtlasManager.UnregisterFont(this);
		UIAtlasManager.UnregisterFontAtlas(this);
	}
}
