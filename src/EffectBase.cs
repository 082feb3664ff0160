using UnityEngine;

/// <summary>
/// One effect on a unit or on a projectile. Duration counts down in the owner's ApplyEffects and
/// the effect is dropped once it goes below zero; initialDuration is what a refresh restores.
/// Damage is what a DAMAGE effect (or a damaging projectile) takes off on hitting.
/// </summary>
public class EffectBase
{
	public EFFECTS effectType = EFFECTS.DAMAGE;
	public float Duration = 0.0f;
	public float initialDuration = 0.0f;
	public float Damage = 0.0f;
}
