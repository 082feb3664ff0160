using UnityEngine;

/// <summary>
/// The orders a unit can be given or can carry on with. SUMMONHEAL heals a summoned creature when
/// nothing more can be summoned.
/// </summary>
public enum ACTIONS
{
	NONE,
	DAMAGE,
	DISABLE,
	BUFF,
	SUMMON,
	SUMMONHEAL
}
