using UnityEngine;

public class CatchFallThroughTerrain : MonoBehaviour {
	
	private GameObject godJect;
	private Party party;
	
	/// <summary>
	/// Any collider entering is moved, with no tag check. StartPosition is looked up on every
	/// entry.
	/// </summary>
	void OnTriggerEnter( Collider other )
	{
		GameObject gos = GameObject.Find("StartPosition");
		if (gos)
		{
			other.gameObject.transform.position = gos.transform.position;
		}
		else
		{
			Debug.Log("Cannot find StartPosition. Make sure you add it into the level!");
		}
	}
}
