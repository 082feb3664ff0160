using UnityEngine;

/// <summary>
/// The creature a unit is. GHOUL comes first, so it is the default. MakeDieOnGround shapes the
/// dead body's collider by this.
/// </summary>
public enum CREATURETYPE
{
	GHOUL,
	WITCH,
	WIZARD,
	GOLEM,
	NYMPH,
	ARCHER,
	KNIGHT,
	NECROMANCER,
	SKELETONKNIGHT,
	WYVERN,
	MUMMY,
	CYCLOPS,
	TREEENT,
	ZOMBIE,
	DAEMON,
	OGRE,
	DRAGONBEAST,
	MANTICORE,
	HORSE
}
