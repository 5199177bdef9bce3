// Stand-in for the UI widget library (NGUI): widgets keep what the scripts set (text, sprite,
// colour, alpha) and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual Texture mainTexture { get; set; }

	public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1f;
	private Type mType = Type.Simple;

	public virtual Type type
	{
		get { return mType; }
		set { mType = value; }
	}
}

public class UITexture : UIWidget
{
	public Texture texture;

	public override Texture mainTexture
	{
		get { return texture; }
		set { texture = value; }
	}
}

/// <summary>The root of a UI: its static list holds every enabled root.</summary>
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	public int activeHeight = 640;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
