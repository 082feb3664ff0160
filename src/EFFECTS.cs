using UnityEngine;

/// <summary>
/// Kinds of effect held in a unit's EffectList or carried by a projectile.
/// </summary>
public enum EFFECTS
{
	DAMAGE,
	SLOW,
	SPEED,
	SHIELD,
	ARMOUR,
	HEAL,
	TAUNT
}
