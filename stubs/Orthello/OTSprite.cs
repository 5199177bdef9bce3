// Stand-in for the 2D sprite library's objects and sprites (OTObject, OTSprite): components that
// hold what a sprite shows (nothing is drawn) and the callbacks that the host or game code invokes
// (there is no physics: whoever decides that two objects touch calls onEnter/onCollision).
using UnityEngine;

public class OTObject : MonoBehaviour
{
	public delegate void ObjectDelegate(OTObject owner);
	public delegate void CollisionDelegate(Collider other);

	public Vector2 size = Vector2.one;
	public int depth;
	public bool visible = true;
	public bool collidable;
	public bool dirtyChecks = true;
	/// <summary>position is the local position (under the parent) instead of the world one.</summary>
	public bool localPositioning;
	public bool _isReady;

	public CollisionDelegate onEnter;
	public CollisionDelegate onCollision;
	public ObjectDelegate onInput;
	public ObjectDelegate onOutOfView;

	public Vector2 position
	{
		get { return localPositioning ? transform.localPosition : transform.position; }
		set
		{
			if (localPositioning) transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z);
			else transform.position = new Vector3(value.x, value.y, transform.position.z);
		}
	}

	/// <summary>Like the library's objects, a sprite is drawn by a mesh renderer on its object.</summary>
	protected virtual void Awake()
	{
		if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
		_isReady = true;
	}

	/// <summary>A tap on the object (sent by the host, as the library's input pass would find it).</summary>
	void OnClick() { if (onInput != null) onInput(this); }
}

public class OTSprite : OTObject
{
	public Texture image;
	public string frameName;
	public int frameIndex;
	public Color tintColor = Color.white;
	public float alpha = 1;
	public string materialReference = "transparent";
	public bool flipHorizontal;
	public bool flipVertical;

	public ObjectDelegate onSpriteReady;

	protected virtual void Start()
	{
		if (onSpriteReady != null) onSpriteReady(this);
	}
}
