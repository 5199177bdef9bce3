using UnityEngine;

/// <summary>
/// A scene played during the run of the bird boss's level, in which a pet attacks the boss: it
/// drives the bird's BirdBehaviour, whose hit animation runs birdHitAnimationSpeedFactor times
/// faster.
/// </summary>
public class CutsceneBossBirdDynamic : CutScene
{
	public BirdBehaviour BirdBehaviour;
	public float birdHitAnimationSpeedFactor = 1f;
}
