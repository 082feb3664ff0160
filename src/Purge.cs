/*
 * Handles a button click that clears harmful effects from the unit above target. It restores
 * normal time scale, marks the left click as handled, calls RemoveBadEffects on the parent's
 * ThirdPersonControllercs and spawns the Purge prefab on that parent. Start must run first so
 * prefabHolderScript is set.
 */
using UnityEngine;

public class Purge : MonoBehaviour {
	
	GameObject partyGO;
	Party party;
	PrefabHolderScript prefabHolderScript;
	public GameObject target;

	// Use this for initialization
	void Start () {
		partyGO = GameObject.Find("Godject");
		party = partyGO.GetComponent<Party>();
		if(!party)
			Debug.Log("Party not found in "+gameObject.name);

		GameObject prefabHolderGO = GameObject.Find("PrefabHolder");
		prefabHolderScript = prefabHolderGO.GetComponent<PrefabHolderScript>();
	}
	
	void OnClick()
	{
		Time.timeScale = 1;
		GameEventHandler.GE.LeftButtonHandled = true;
		Debug.Log ("Purged");
		ThirdPersonControllercs tp = target.transform.parent.GetComponent<ThirdPersonControllercs>();
		tp.RemoveBadEffects();
		GameObject go = (GameObject)(Instantiate(prefabHolderScript.Purge,target.transform.parent.position, target.transform.parent.rotation ));
		// Parenting the spawned effect to the unit makes it follow the unit as it moves.
		go.transform.parent = target.transform.parent;
	}

	public void OnTooltip(bool show)
	{
		// The show flag selects between the tooltip text and null.
		if(show)
		{
			UITooltip.ShowText("Debuff");
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
