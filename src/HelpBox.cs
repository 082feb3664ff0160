using UnityEngine;

/// <summary>
/// The on-screen help line. Inventory.setHelpBox plays the sound and passes the message here. The
/// label is the one assigned, or the UILabel on this object.
/// </summary>
public class HelpBox : MonoBehaviour {

	public UILabel label;

	public void SetText(string msg)
	{
		if (!label)
		{
			label = GetComponent<UILabel>();
		}
		if (!label)
		{
			Debug.Log("HelpBox has no label on " + gameObject.name + ": " + msg);
			return;
		}
		label.text = msg;
	}
}
