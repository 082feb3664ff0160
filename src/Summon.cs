/*
 * Summon button: a normal click makes the player summon, while a click with the Fire2 input held
 * queues a damage command for the target's parent unit.
 */
using UnityEngine;


public class Summon : MonoBehaviour {

	GameObject partyGO;
	Party party;
	public GameObject target;
    public GameEventHandler GEHandler;
    public UILabel label;
    SelectionManager selectionManager;
    int numberAttacking = 0;
	public GameObject CreatureToSummon;
    GameObject Summoner;
	ThirdPersonControllercs SummonerTpc;

	// Use this for initialization
	void Start () {
		partyGO = GameObject.Find ("Godject");
		party = partyGO.GetComponent<Party>();
		
		if (!party) {Debug.Log ("Party not found in "+gameObject.name);}
		
		GEHandler = partyGO.GetComponent<GameEventHandler>();
		if(!GEHandler){Debug.Log ("GEHandler not found in "+gameObject.name);}

		selectionManager = partyGO.GetComponent<SelectionManager>();
		if(!selectionManager){Debug.Log ("selectionManager not found in "+gameObject.name);}
		
		// The summoner is the player at startup and stays cached even if party.thePlayer changes
		// later.
		Summoner = party.thePlayer;
		SummonerTpc = Summoner.GetComponent<ThirdPersonControllercs>();
		if(!SummonerTpc){Debug.Log ("SummonerTpc not found in "+gameObject.name);}
	}

	void OnClick()
	{
        Time.timeScale = 1;
        GameEventHandler.GE.LeftButtonHandled = true;
		
        bool add = false;
        if(GEHandler && GEHandler.GetFire2())
        {
            // The attacker is the current selection, falling back to the party's army for DAMAGE;
            // with neither, the click does nothing at all.
            GameObject GO = selectionManager.GetSelected();
            if (GO == null)
            {
                GO = party.GetArmy(ACTIONS.DAMAGE);
                if (GO == null)
                {
                    return;
                }
            }

           add = true;
            // The button label shows the count that AddToCommandList returns.
            int count = party.AddToCommandList(target.transform.parent.gameObject, GO, label,ACTIONS.DAMAGE);
            label.text = count.ToString();
        }



        // Only when no command was queued does the summoner act, passing a null target with
        // ACTIONS.SUMMON.
        if(!add)
        {
            SummonerTpc.DoNextAction(true, null, ACTIONS.SUMMON);
        }

	}

    public void OnTooltip(bool show)
    {
        Debug.Log("tooltip");
        if(show)
        {
            UITooltip.ShowText("Summons a golem");
        }
        else
        {
            UITooltip.ShowText(null);
        }
    }
}
