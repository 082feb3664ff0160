using System.Collections;
using UnityEngine;

public class PlaySoundinTime : MonoBehaviour 
{
	// Use this for initialization
	IEnumerator Start () 
	{
		// Requires an AudioSource on this object. It plays three seconds after Start.
		yield return new WaitForSeconds(3);
		audio.Play();
	}
}
