/*
 * Turns left-mouse input into party commands each frame. While the left button is held, a ray
 * under the cursor that hits a "teamfightall" collider sends the party to face and attack it with
 * `ACTIONS.DAMAGE`. On the press frame, the clicked tag is also recorded in `number` and
 * `Party_Attack` is called. Releasing the button stops the party facing the enemy and clears the
 * ignore flag.
 */
using UnityEngine;

public class MouseSelection : MonoBehaviour {	
	private Ray ray;
	private RaycastHit hit;
	public int number;
	private bool leftMouseDown = false;

	public Party party;
	
	/// <summary>
	/// Set by `IgnoreNextLeftClick`. It suppresses all selection until the next left-button release
	/// clears it.
	/// </summary>
	private bool ignoreNextLeftClick = false;
	
	void Start () {
		ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		Debug.Log ("Number is currently: " + number);
	}
	
	public void IgnoreNextLeftClick()
	{
		ignoreNextLeftClick = true;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		Select();		
	}
	
	// Select a gameobject
	void Select(){
		
		if(Input.GetMouseButtonDown(0))
		{
			leftMouseDown = true;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			leftMouseDown = false;			
			party.setPartyFacingEnemy(false);
			ignoreNextLeftClick = false;
		}
		
		if(ignoreNextLeftClick == false)	
		{		
			if(leftMouseDown == true)
			{
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);
	
				if(Physics.Raycast (ray, out hit))
				{ 
					if(hit.transform.tag == "teamfightall")
					{
						number = 1;	
						party.faceAttack(hit.collider.gameObject.transform, ACTIONS.DAMAGE);
					}
				}
			}
			
	
			// `KeyCode.Mouse0` is the left button, so this fires on the same frame as
			// `GetMouseButtonDown(0)`. The tags map to numbers as teamfightall 1, Player 2, c3 3,
			// c4 4 and Untagged 0. Any other tag leaves `number` unchanged.
			if(Input.GetKeyDown(KeyCode.Mouse0))
			{
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);		
				if(Physics.Raycast (ray, out hit))
				{  
					if(hit.transform.tag == "teamfightall")
					{
						number = 1;	
					}
					if(hit.transform.tag == "Player")
					{
						number = 2;	
					}
					if(hit.transform.tag == "c3")
					{
						number = 3;	
					}
					if(hit.transform.tag == "c4")
					{
						number = 4;	
					}			
					if(hit.transform.tag == "Untagged")
					{	
						number = 0;
					}				
					Debug.Log ("Number is currently: " + number);
				}
	
				// Runs on every press, even when the ray hit nothing.
				if(party)
					party.Party_Attack();
				
			}
		}
	}
}
