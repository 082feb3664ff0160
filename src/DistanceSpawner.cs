/*
 * Shows a character's HUD only while Player1 is inside this trigger. Start waits two frames and
 * then hides the HUD unless Player1 has already entered.
 */
using UnityEngine;
using System.Collections;

public class DistanceSpawner : MonoBehaviour {
	
	CombatStats combatStats;
	bool triggerEntered = false;
	
	
	// Use this for initialization
	IEnumerator Start () {
		
		combatStats = gameObject.GetComponent<CombatStats>();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (!triggerEntered)
		{
			combatStats.SetHud(false);
		}
	}
	
	void OnTriggerEnter( Collider other )
	{
		if (other.gameObject.name == "Player1")
		{
			triggerEntered = true;
			combatStats.SetHud(true);
		}
	}
	
	void OnTriggerExit( Collider other )
	{
		if (other.gameObject.name == "Player1")
		{
			combatStats.SetHud(false);
		}
	}
	
}
