// Stand-in for the game engine's dynamic font (Font, CharacterInfo): no glyphs are rasterised, so a
// font's character list is whatever was put in it.
namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public struct CharacterInfo
	{
		public int index;
		public bool flipped;
		public int size;
		public FontStyle style;
		public Rect uv;
		public Rect vert;
		public float width;
	}

	public class Font : Object
	{
		public CharacterInfo[] characterInfo = new CharacterInfo[0];
	}
}
