using UnityEngine;

/// <summary>
/// Registers its object for saving. prefabName must match an entry in the manager's prefabs list,
/// or a load cannot recreate the object.
/// </summary>
public class SaveThis : MonoBehaviour {

	public enum LOADTYPE
	{
		ALWAYSEXISTS, INSTANTIATED
	}
	
	public LOADTYPE LoadTpye = LOADTYPE.INSTANTIATED;
	
	public GameObject prefab; //PREFAB we want to intantiate from if missing
	public string prefabName = string.Empty; //prefab we are looking for having a name of a prefab is important!

	public SaveLoadManager saveLoadManager;
	
	void Awake() 
	{
		if(prefab)
		{
			//remove (clone) from the name!! destroys name creep
			gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);

			prefabName = prefab.name;
		}
	}

	void Start () 
	{		
		// Requires a scene object named "SaveLoadManager".
		saveLoadManager = GameObject.Find("SaveLoadManager").GetComponent<SaveLoadManager>();
		saveLoadManager.uniqueIDList.Add(this);
		
		GameObject listedPrefab = saveLoadManager.FindPrefabWithName(prefabName);
		
		if(!listedPrefab)
		{
			Debug.Log("PREFAB DOES NOT EXIST IN saveLoadManager.PREFAB LIST. ADD IT NOW OR SAVES WILL BREAK! NAME ="+prefabName);
		}
	}
	
	//remove from list when this destroyed
	public void OnDestroy() 
	{
		if(saveLoadManager != null)
			saveLoadManager.uniqueIDList.Remove(this);
	}
}
