// Stand-in for the UI widget library's sprite animation (NGUI UISpriteAnimation): steps through
// frameCount frames at framesPerSecond; nothing is drawn.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public int frameCount = 1;
	public bool loop = true;
	private float mDelta;
	private int mIndex;
	private bool mActive = true;

	public bool isPlaying { get { return mActive; } }

	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0;
	}

	void Update()
	{
		if (!mActive || framesPerSecond <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= frameCount)
			{
				mIndex = 0;
				mActive = loop;
			}
		}
	}
}
