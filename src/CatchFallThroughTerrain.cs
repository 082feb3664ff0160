/*
 * Moves any collider that enters this trigger to the StartPosition object's position, and logs a
 * message when no such object exists.
 */
using UnityEngine;

public class CatchFallThroughTerrain : MonoBehaviour {
	
	private GameObject godJect;
	private Party party;
	
	void OnTriggerEnter( Collider other )
	{
		GameObject startPosition = GameObject.Find("StartPosition");
		if (startPosition)
		{
			other.gameObject.transform.position = startPosition.transform.position;
		}
		else
		{
			Debug.Log("Cannot find StartPosition. Make sure you add it into the level!");
		}
	}
}
