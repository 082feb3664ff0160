/*
 * Button that, when clicked, restores normal time speed, marks the left click handled and sends
 * the party's tank to target's parent.
 */
using UnityEngine;

public class TankIt : MonoBehaviour {

	GameObject partyGO;
	Party party;
	public GameObject target;

	// Use this for initialization
	void Start () {
		partyGO = GameObject.Find ("Godject");
		party = partyGO.GetComponent<Party>();
		
		if (!party) {Debug.Log ("Party not found in "+gameObject.name);}
	}
	
	void OnClick()
	{
        GameEventHandler.GE.LeftButtonHandled = true;
        Time.timeScale = 1;
		party.SendTank (target.transform.parent);
    }
    

}
