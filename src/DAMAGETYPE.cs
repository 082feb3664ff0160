using UnityEngine;

/// <summary>
/// PHYSICAL and MAGIC damage are cut by the matching defence. SUMMONING adds units to a stack.
/// </summary>
public enum DAMAGETYPE
{
	PHYSICAL,
	MAGIC,
	SUMMONING
}
