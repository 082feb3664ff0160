using UnityEngine;

/// <summary>
/// Small lookups shared by the scripts.
/// </summary>
public static class Helper
{
	/// <summary>
	/// Searches everything below parent, depth first, inactive children included, and returns the
	/// first Transform with that name. parent itself is not checked. Returns null when none.
	/// </summary>
	public static Transform FindInChildren(GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindInChildren(child.gameObject, name);
			if (found)
			{
				return found;
			}
		}
		return null;
	}
}
