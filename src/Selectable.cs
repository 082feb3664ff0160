using UnityEngine;

public class Selectable : MonoBehaviour
{
	//too many damm components on this object. Change to use tags or something?
	private GameObject godJect;
	public ThirdPersonControllercs tpc;
	public AIEnemy ai;
	private SelectionManager selectionManager;

	// Use this for initialization
	void Start () 
	{
		//Write down references to links that may be needed later.
		if(this.gameObject.tag == "Party")
		{
			// Only one reference is filled, chosen by tag: tpc for "Party" and ai for
			// "teamfightall". Also requires a "Godject" object with a SelectionManager.
			tpc = this.gameObject.GetComponent<ThirdPersonControllercs>();
		}
		else if(this.gameObject.tag == "teamfightall") // should only be one on this object
		{
			ai = this.gameObject.GetComponent<AIEnemy>();
		}
		
		godJect = GameObject.Find("Godject");
		selectionManager = godJect.GetComponent<SelectionManager>();

		

	}

	// Clicking a party member selects it, or deselects it when it is already selected.
	void OnClick()
	{
		if(tpc)
		{
			GameEventHandler.GE.LeftButtonHandled = true;
			selectionManager.Add(tpc, gameObject);
		}
	}
}
