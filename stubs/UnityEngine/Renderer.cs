// Stand-in for the game engine's renderers and materials (Renderer, MeshRenderer, Material): a
// renderer keeps its own material, whose colour the scripts set; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		private Material m_material;

		public Material material
		{
			get { if (m_material == null) m_material = new Material(); return m_material; }
			set { m_material = value; }
		}
	}

	public class MeshRenderer : Renderer { }
}
