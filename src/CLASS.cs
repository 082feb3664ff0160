using UnityEngine;

/// <summary>
/// A unit's class. Mages cast at any speed, wizards are rooted while Shift is held.
/// </summary>
public enum CLASS
{
	COMMONER,
	MAGE,
	WIZARD
}
