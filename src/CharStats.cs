using UnityEngine;

/// <summary>
/// One stat an item gives while it sits in a stat slot. Defences are percentages: an amount of 25
/// adds 0.25.
/// </summary>
[System.Serializable]
public class CharStats
{
	public enum Identifier
	{
		Health,
		Attack,
		Magic,
		Physical_Defense,
		Magic_Defense,
		Leadership,
		Summon
	}

	public Identifier id = Identifier.Health;
	public float amount = 0.0f;
}
