/*
 * Quits the application when its button is clicked.
 */
using UnityEngine;

public class Quit : MonoBehaviour {
	
	void OnClick(){
		Application.Quit();
	}
	
}
