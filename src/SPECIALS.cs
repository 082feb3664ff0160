using UnityEngine;

/// <summary>
/// A unit's special, cast from its HUD's Special button.
/// </summary>
public enum SPECIALS
{
	NONE,
	TAUNT,
	MOUNT
}
