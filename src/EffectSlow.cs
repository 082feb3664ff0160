using UnityEngine;

/// <summary>
/// A slow: the unit's speed is multiplied by currentSlow while it lasts, so two slows of 0.5 leave
/// a quarter. Callers only set Damage and effectType, so the slow's strength and length are set
/// here: half speed for 5 seconds.
/// </summary>
public class EffectSlow : EffectBase
{
	public float currentSlow = 0.5f;

	public EffectSlow()
	{
		effectType = EFFECTS.SLOW;
		initialDuration = 5.0f;
		Duration = initialDuration;
	}
}
