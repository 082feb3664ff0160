using UnityEngine;

/// <summary>
/// Marks a buff prefab with the effect it grants (SHIELD, HEAL or ARMOUR). The caster reads it from
/// the prefab and applies the effect itself; the spawned copy is only the visual.
/// </summary>
public class Buff : MonoBehaviour {

	public EFFECTS effectType;
}
