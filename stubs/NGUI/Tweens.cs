// Stand-in for the UI widget library's tweens (NGUI UITweener, TweenPosition): the factor moves from
// 0 to 1 (forward) or back over duration each frame; the tween disables itself when it ends.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	private float mFactor;
	private float mDirection = 1f;
	private float mDelayLeft;

	public float tweenFactor { get { return mFactor; } }

	public void Play() { Play(true); }

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mDelayLeft = delay;
		enabled = true;
	}

	public void Toggle() { Play(mFactor <= 0f); }

	/// <summary>Back to the start of the current direction.</summary>
	public void Reset()
	{
		mFactor = mDirection < 0 ? 1f : 0f;
		Sample(mFactor);
	}

	public void ResetForward() { mDirection = 1f; Reset(); }
	public void ResetBackward() { mDirection = -1f; Reset(); }

	void Update()
	{
		if (mDelayLeft > 0) { mDelayLeft -= Time.deltaTime; return; }
		mFactor += mDirection * (duration > 0 ? Time.deltaTime / duration : 1f);
		bool finished = mFactor >= 1f || mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor);
		if (finished) enabled = false;
	}

	protected abstract void Sample(float factor);

	/// <summary>Shows the tween at factor at once; a finished tween stops there.</summary>
	public void Sample(float factor, bool isFinished)
	{
		mFactor = Mathf.Clamp01(factor);
		Sample(mFactor);
		if (isFinished) enabled = false;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}
