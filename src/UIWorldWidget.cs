using UnityEngine;

/// <summary>
/// One world of the world choice, named after the world's id: its name, and the lock while it is
/// locked.
/// </summary>
public class UIWorldWidget : UICarousselElement
{
	public UILabel label;
	public UISprite lock_;

	private World _world;
	public World World
	{
		get { return _world; }
		set
		{
			_world = value;
			name = _world.id;
			label.text = _world.name;
			lock_.enabled = _world.Locked;
		}
	}
}
