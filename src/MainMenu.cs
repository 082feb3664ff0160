using System.Collections;
using UnityEngine;

/// <summary>
/// Start menu. It survives the scene change so that its coroutine can start the save load, and then
/// it destroys itself.
/// </summary>
public class MainMenu : MonoBehaviour 
{
	public GameObject FirstMenu;
	
	public GameObject LevelChooseMenu;
	
	private SaveLoadManager saveLoadManager;
	
	public GameObject LoadTab;

	int currentScene = 1; //use level/ Scene 1 for Main game. scene 0 is start menu.

	void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	/// <summary>
	/// Waits three frame ends so the new scene can start, points the manager at the chosen file,
	/// starts the load, then waits nine more before destroying itself.
	/// </summary>
	private IEnumerator AfterSceneLoadFromFile(string fName)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame(); //extra on Start cause we want to give world time to fully load
		saveLoadManager = GameObject.Find("SaveLoadManager").GetComponent<SaveLoadManager>();
		// The file name must be set before StartLoadScene reads any tag.
		SaveLoadManager.SLManager.sceneObjectFile = fName;
    	StartCoroutine(saveLoadManager.StartLoadScene());
    	
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	yield return new WaitForEndOfFrame();
    	
    	//only now when everything is loaded, do we destroy menu objects!! important to do in this order if we are loading something!! do loads before we destroy the load option objects
    	
	    Destroy(gameObject);
	}
	
    public void OnLoadGame()
    {
		FirstMenu.SetActive(false);
		LoadTab.SetActive(true);
    }
    
    public void OnLoadFromFile(string fName)
    {
    	// The scene change happens on a later frame. The coroutine keeps running because this
    	// object is kept across loads.
    	Application.LoadLevel(currentScene);
    	StartCoroutine(AfterSceneLoadFromFile(fName));
    }
	
	public void OnNewGame()
	{
		FirstMenu.SetActive(false);
		LevelChooseMenu.SetActive(true);
	}
	
	public void OnBack()
	{
		FirstMenu.SetActive(true);
		LevelChooseMenu.SetActive(false);
	}
	
    public void OnExit()
    {
        Application.Quit();
    }

	
	public void OnCasual()
	{
        // Each difficulty button stores its enum value as an int under the same PlayerPrefs key,
        // then loads the game scene.
        PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.CASUAL);
        Application.LoadLevel(currentScene);
	}
	public void OnEasy()
	{
        PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.EASY);
        Application.LoadLevel(currentScene);
	}
	public void OnNormal()
	{
        PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.NORMAL);
        Application.LoadLevel(currentScene);
	}
	public void OnHard()
	{
        PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.HARD);
        Application.LoadLevel(currentScene);
	}
	public void OnImpossible()
	{
        PlayerPrefs.SetInt(PrefKeys.DIFFICULTY_KEY, (int)PrefKeys.DIFFICULTY.IMPOSSIBLENOLOSS);
        Application.LoadLevel(currentScene);
	}
}
