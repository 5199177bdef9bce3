using UnityEngine;

/// <summary>
/// Shakes the sprites' view: Start arms it (after delay, for duration seconds, or until End when
/// no duration is given), and each Shake call moves the view by a new random offset of up to
/// intensity pixels. End puts the view back.
/// </summary>
public class ShakeCam
{
	private static ShakeCam _instance;
	public static ShakeCam Instance
	{
		get
		{
			if (_instance == null)
				_instance = new ShakeCam();
			return _instance;
		}
	}

	private bool shaking;
	private float delay;
	private float intensity;
	private float duration;
	private float timer;
	private Vector2 offset;

	public void Start(float intensity)
	{
		Start(0, intensity, 0);
	}

	public void Start(float delay, float intensity, float duration)
	{
		this.delay = delay;
		this.intensity = intensity;
		this.duration = duration;
		timer = 0;
		shaking = true;
	}

	public void Shake()
	{
		if (!shaking || OT.view == null)
			return;
		timer += Time.deltaTime;
		if (duration > 0 && timer > delay + duration)
		{
			End();
			return;
		}
		Vector2 next = timer < delay ? Vector2.zero : new Vector2(Random.Range(-intensity, intensity), Random.Range(-intensity, intensity));
		OT.view.position = OT.view.position - offset + next;
		offset = next;
	}

	public void End()
	{
		shaking = false;
		if (OT.view != null)
			OT.view.position = OT.view.position - offset;
		offset = Vector2.zero;
	}
}
