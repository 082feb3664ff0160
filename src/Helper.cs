using UnityEngine;

/// <summary>
/// Small lookups shared by the scripts.
/// </summary>
public static class Helper
{
	/// <summary>
	/// The first Transform with that name at or below parent, depth first, or null.
	/// </summary>
	public static Transform FindInChildren(GameObject parent, string name)
	{
		GameObject found = ThirdPersonControllercs.getChildGameObject(parent, name);
		return found ? found.transform : null;
	}
}
