using UnityEngine;

/// <summary>
/// Adds no behaviour. Start is empty and there are no fields.
/// </summary>
public class McUtil : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	

}
