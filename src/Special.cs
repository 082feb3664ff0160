/*
 * Button for a unit's special ability. The unit is target's parent, whose ThirdPersonControllercs
 * casts the special on click and names it in the tooltip.
 */
using UnityEngine;
using System.Collections;

public class Special : MonoBehaviour {

    GameObject partyGO;
    Party party;
    PrefabHolderScript prefabHolderScript;
	public GameObject target;
    ThirdPersonControllercs tpc;

    IEnumerator LateStart()
    {
        yield return new WaitForEndOfFrame();
        tpc = target.transform.parent.gameObject.GetComponent<ThirdPersonControllercs>();
    }
	void Start () 
    {
        partyGO = GameObject.Find("Godject");
        party = partyGO.GetComponent<Party>();

        // A missing Party is only logged; startup goes on.
        if(!party)
        {
           Debug.Log("Party not found in "+gameObject.name);
        }

        GameObject prefabHolderGO = GameObject.Find("PrefabHolder");
        prefabHolderScript = prefabHolderGO.GetComponent<PrefabHolderScript>();

    }

    void OnClick()
    {
        // Clicking restores normal time speed and marks the left click as handled before casting.
        Time.timeScale = 1;
        GameEventHandler.GE.LeftButtonHandled = true;

		Debug.Log ("Special");

        ThirdPersonControllercs targetTpc = target.transform.parent.gameObject.GetComponent<ThirdPersonControllercs>();
        targetTpc.CastSpecial();
     
    }

    public void OnTooltip(bool show)
    {
        if (show)
        {
            // The controller is looked up again on every show, so it reflects the unit currently
            // above target.
            tpc = target.transform.parent.gameObject.GetComponent<ThirdPersonControllercs>();
           

            // Specials other than these three values show no new text.
            if (tpc.special == SPECIALS.TAUNT)
            {
                UITooltip.ShowText("Short Range AOE taunt 3 seconds");
            }
            else if(tpc.special == SPECIALS.NONE)
            {
                UITooltip.ShowText("None");
            }
            else if (tpc.special == SPECIALS.MOUNT)
            {
                UITooltip.ShowText("Mount Unit");
            }
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }

}
