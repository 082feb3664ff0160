using UnityEngine;

/// <summary>
/// Holds a sprite name and a UISprite set in the inspector.
/// </summary>
public class NewImage : MonoBehaviour
{
    public string imageName;
    public UISprite spr;


	// Use this for initialization
	void Start () {
	
	}

    //important note: a prefab can be created with a Item image on it .. and now the script here comes in handy
    public void AssignSprite()
    {
    }

}
