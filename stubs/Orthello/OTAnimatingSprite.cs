// Stand-in for the 2D sprite library's animations (OTAnimation, OTAnimationFrameset) and animating
// sprite (OTAnimatingSprite): the sprite plays a frameset of the animation named _animationName
// (loaded into OT by the game), moving frameIndex at the frameset's frames per second.
using UnityEngine;

public class OTAnimationFrameset
{
	public readonly string name;
	public readonly int startFrame;
	public readonly int frameCount;
	public readonly float fps;

	public OTAnimationFrameset(string name, int startFrame, int frameCount, float fps)
	{
		this.name = name;
		this.startFrame = startFrame;
		this.frameCount = frameCount;
		this.fps = fps;
	}
}

public class OTAnimation
{
	public readonly string name;
	public readonly OTAnimationFrameset[] framesets;

	public OTAnimation(string name, OTAnimationFrameset[] framesets)
	{
		this.name = name;
		this.framesets = framesets;
	}

	public OTAnimationFrameset GetFrameset(string name)
	{
		foreach (OTAnimationFrameset frameset in framesets)
			if (frameset.name == name) return frameset;
		return null;
	}
}

public class OTAnimatingSprite : OTSprite
{
	public string _animationName;
	public OTAnimation _animation;
	/// <summary>The frameset Play() plays (the first one when empty); PlayLoop and PlayOnce set it.</summary>
	public string animationFrameset = "";
	public bool playOnStart = true;
	public bool destroyWhenFinished;
	/// <summary>How many times faster than its frameset's fps the animation plays.</summary>
	public float speed = 1;

	public ObjectDelegate onAnimationFrame;

	private OTAnimationFrameset playing;
	private bool looping;
	private float time;

	public bool isPlaying { get { return playing != null; } }

	protected override void Awake()
	{
		base.Awake();
		_animation = OT.AnimationByName(_animationName);
	}

	protected override void Start()
	{
		base.Start();
		if (playOnStart) Play();
	}

	public void Play() { Run(animationFrameset, true); }
	public void PlayLoop(string frameset) { Run(frameset, true); }
	public void PlayOnce(string frameset) { Run(frameset, false); }
	public void Stop() { playing = null; }

	private void Run(string frameset, bool loop)
	{
		animationFrameset = frameset;
		if (_animation == null) _animation = OT.AnimationByName(_animationName);
		playing = _animation == null ? null
			: string.IsNullOrEmpty(frameset) ? (_animation.framesets.Length > 0 ? _animation.framesets[0] : null)
			: _animation.GetFrameset(frameset);
		if (playing == null)
		{
			Debug.LogWarning(name + ": no frameset '" + frameset + "' in animation " + _animationName);
			return;
		}
		looping = loop;
		time = 0;
		frameIndex = playing.startFrame;
	}

	private void Update()
	{
		if (playing == null) return;
		OTAnimationFrameset frameset = playing;
		time += Time.deltaTime * speed;
		int frame = (int)(time * frameset.fps);
		if (frame >= frameset.frameCount)
		{
			if (looping) frame %= frameset.frameCount;
			else
			{
				frame = frameset.frameCount - 1;
				playing = null;
			}
		}
		frameIndex = frameset.startFrame + frame;
		if (onAnimationFrame != null) onAnimationFrame(this);
		if (playing == null && destroyWhenFinished) Destroy(gameObject);
	}
}
