using UnityEngine;

/// <summary>
/// One world of the world choice: its name, and the lock while it is locked.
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
			label.text = _world.name;
		}
	}
}
