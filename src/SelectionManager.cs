/*
 * Keeps the list of selected player controllers. It never holds more than one, because Add clears
 * the list and deselects the party before adding. GetSelected returns that entry or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectionManager : MonoBehaviour
{
	private PrefabHolderScript prefabHolderScript;
	private Party party;

	private List<ThirdPersonControllercs> tpcSelected = new List<ThirdPersonControllercs>();
	
	// Use this for initialization
	void Start () {
		
		GameObject prefabholder = GameObject.Find("PrefabHolder");
		prefabHolderScript = prefabholder.GetComponent<PrefabHolderScript>();
		
		GameObject godject = GameObject.Find("Godject");
		party = godject.GetComponent<Party>();
	}
	
	public bool Hastpc(ThirdPersonControllercs tpc)
	{
		for (int i = (tpcSelected.Count - 1); i >= 0; i--)
		{
			
			if (tpcSelected[i] == tpc)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Toggles selection: a controller not yet selected replaces the whole selection and shows its
	/// selector, while an already selected one is removed and its selector hidden.
	/// </summary>
	public void Add(ThirdPersonControllercs tpc, GameObject Go)
	{
		Debug.Log("Added to Selection : " + tpc.gameObject.name );
		if (Hastpc(tpc) == false)
		{
			party.DeselectAll();
			Clear();
			tpcSelected.Add(tpc);
			tpc.Selector.SetActive(true);
			Debug.Log("Added tpc : " );
		}
		else
		{
			Remove(tpc);
			tpc.Selector.SetActive(false);
			Debug.Log("Removed Selection : " + tpc.gameObject.name );
		}
		
		printSelectedList();
	}
	
	/// <summary>
	/// Returns false and logs a message when the controller was not in the selection.
	/// </summary>
	public bool Remove(ThirdPersonControllercs tpc)
	{
		if (tpcSelected.Remove(tpc) == false)
		{
			Debug.Log("Can't remove Selection from " + gameObject.name);
			return false;
		}
		return true;
	}
	
	public void Clear()
	{
		tpcSelected.Clear();
	}
	
	public GameObject GetSelected()
	{
		if (tpcSelected.Count >= 1)
		{
			return tpcSelected[0].gameObject;
		}
		return null;
	}
	
	public void printSelectedList()
	{
		for (int i = (tpcSelected.Count - 1); i >= 0; i--)
		{
			Debug.Log("Selected : " + tpcSelected[i].gameObject.ToString() );
		}
	}
	
}
