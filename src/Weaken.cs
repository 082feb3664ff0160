/*
 * Button that orders a DISABLE attack on target's parent and describes it in a tooltip.
 */
using UnityEngine;

public class Weaken : MonoBehaviour {
	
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
		// Time speed is reset to 1 before the party faces target's parent with ACTIONS.DISABLE.
		party.faceAttack (target.transform.parent, ACTIONS.DISABLE);
	}

    public void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText("Damage Over Time, Weaken Attacks/Armour");
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }

}
