using UnityEngine;

/// <summary>
/// A speed boost: the unit's walk, trot and run speeds are its base speeds times currentSpeed
/// while it lasts. Example: base walk 2 with 1.5 gives 3.
/// </summary>
public class EffectSpeed : EffectBase
{
	public float currentSpeed = 1.5f;

	public EffectSpeed()
	{
		effectType = EFFECTS.SPEED;
	}
}
