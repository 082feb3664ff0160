using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton that writes and reads one Easy Save 2 file, sceneObjectFile, with every value under
/// its own "?tag=" key. Per-object keys end in the object's index in uniqueIDList, and chest item
/// keys add "-x": "stacks3-1" is the second item of the chest saved at index 3, while "stacks3" is
/// a plain item's stacks. Save and load must build the same tag strings.
/// </summary>
public class SaveLoadManager : MonoBehaviour {
	

	//THIS IS THE NEW CORRECT SAVE LOAD FILE	
	[HideInInspector]
	public static SaveLoadManager SLManager; //this save load manager
	public List<SaveThis> uniqueIDList = new List<SaveThis>();
	public List<GameObject> prefabs = new List<GameObject>();
	public string sceneObjectFile = "sceneObjectsFile.txt";
	private GameObject godJect;
	private Party party;
	private EnemyParty enemyParty;
	private string steedName = string.Empty;
	
	[HideInInspector]
	public LevelSettings levelSettings;
	
	public enum LOADTYPES
	{
		NOTLOADING, RESTARTING, TRANSITION_TO_NEW_LEVEL, LOADING_FROM_DISK
	}

	[HideInInspector]
	public LOADTYPES LoadStatus = LOADTYPES.NOTLOADING;
		
	/// <summary>
	/// The first instance survives scene changes. Any later copy, such as the one in a freshly
	/// loaded scene, destroys itself so that only one manager owns uniqueIDList.
	/// </summary>
	void Awake() {
		if (SLManager == null) {
			DontDestroyOnLoad(gameObject);
			SLManager = this;
		} else if (SLManager != this) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Requires a scene object named "Godject" carrying Party and EnemyParty, or every later use of
	/// party fails.
	/// </summary>
	void Start() {
		godJect = GameObject.Find("Godject");
		party = godJect.GetComponent<Party>();
		enemyParty = godJect.GetComponent<EnemyParty>();
	}

    /// <summary>
    /// Save entry point. It writes the header values, records and removes the mount, lets the frame
    /// end, then writes the objects in SaveScene. The steed name is captured before UnMount so that
    /// SaveScene can mount it again afterwards.
    /// </summary>
    public IEnumerator StartSaveScene()
    {
        // The inventory stays active for the whole save, and SaveScene turns it off at the end.
        Inventory.Inv.gameObject.SetActive(true);

		//Save Current Sub Level cause it might be dungeon we need to go back to from Load.
		int currentSubLevel = 0;
		GameObject levSetting = GameObject.Find("LevelSettings");
		if(levSetting)
			levelSettings = levSetting.GetComponent<LevelSettings>();
		if(levelSettings)
			currentSubLevel = levelSettings.currentSubLevel;
		// 0 is saved when the scene has no LevelSettings. On load, 0 means the main area.
		ES2.Save(currentSubLevel,sceneObjectFile+"?tag=currentSubLevel");
		
		steedName = string.Empty;
		ThirdPersonControllercs tpc = party.thePlayer.GetComponent<ThirdPersonControllercs>();
        if(tpc.Steed)
        {
			ES2.Save(tpc.Steed.name,sceneObjectFile+"?tag=Steed");
			steedName = tpc.Steed.name;
		}
		else
		{
			// An empty name is still written when not mounted, so the Steed tag always exists for
			// loading.
			ES2.Save(string.Empty,sceneObjectFile+"?tag=Steed");
		}
		
		//save the level number cause current level may not be needed for inventory to remember stats. This way stats will load ok when you go to new zone.
        ES2.Save(GameEventHandler.GE.LoadedLevel, sceneObjectFile + "?tag=Level");
        // This only logs. The saved level is GameEventHandler's value, not Unity's.
        if (GameEventHandler.GE.LoadedLevel != Application.loadedLevel)
            Debug.Log("GameEventHandler.GE.LoadedLevel:" + GameEventHandler.GE.LoadedLevel + "Application.loadedLevel mismatch :" + Application.loadedLevel);
		
		tpc.UnMount(); //it was causing a problem if you were mounted when you saved.. So just unmount before save.
		
		// SaveScene runs only after the current frame has finished, with the player already
		// unmounted.
		yield return new WaitForEndOfFrame();
		
		SaveScene();
    }

	/// <summary>
	/// Writes gold, player level and experience, every registered object by index, then quests.
	/// Called on its own, it skips the header values written in StartSaveScene.
	/// </summary>
	public void SaveScene()
	{
		ES2.Save(Inventory.Inv.Gold,sceneObjectFile+"?tag=Gold");

		//Save character Stats such as level
		ThirdPersonControllercs tpc = party.thePlayer.GetComponent<ThirdPersonControllercs>();
		
		CombatStats stats = party.thePlayer.GetComponent<CombatStats>();
		ES2.Save(stats.charLevel,sceneObjectFile+"?tag=charLevel");
		ES2.Save(stats.experience,sceneObjectFile+"?tag=experience");
		
		//Save how many game objects there are, less entries whose objects were destroyed
		uniqueIDList.RemoveAll(s => s == null);
		ES2.Save(uniqueIDList.Count,sceneObjectFile+"?tag=sceneObjectCount");

		//Loop through all objects & save
		for (int i=0; i< uniqueIDList.Count; i++)
		{
			SaveObject(uniqueIDList[i].gameObject, i, sceneObjectFile);
		}
		
		SaveQuests();

 		// Mounts the steed again after the dismount in StartSaveScene. steedName is empty when the
 		// player was on foot.
 		if(steedName != string.Empty)
 		{
			tpc.MountByName(steedName);
 		}
 		
		Inventory.Inv.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Quest i is stored under "QuestCompleted"+i and "QuestProgressKills"+i. The count lets
	/// LoadQuests read back that many.
	/// </summary>
	private void SaveQuests()
	{
		ES2.Save(QuestManager.qm.Quests.Length,sceneObjectFile+"?tag=QuestCount");
		for (int i = 0; i < QuestManager.qm.Quests.Length; i++) 
		{
			ES2.Save(QuestManager.qm.Quests[i].completed,sceneObjectFile+"?tag=QuestCompleted"+i);
			ES2.Save(QuestManager.qm.Quests[i].ProgressKills,sceneObjectFile+"?tag=QuestProgressKills"+i);
		}
	}

    void OnGUI()
    {  
    }
	
	/// <summary>
	/// i is the object's position in uniqueIDList and suffixes every tag, so it must line up with
	/// the sceneObjectCount written before. Each block is written only if the component exists.
	/// LoadObject reads a block only when the recreated instance has the same component.
	/// </summary>
	private void SaveObject(GameObject obj, int i, string file)
	{

    	//get save this
    	SaveThis saveThis = obj.GetComponent<SaveThis>();
    	
		ES2.Save(saveThis.prefabName,file+"?tag=prefabName"+i);
		
    	//Get transform save if found
    	Transform t = obj.GetComponent<Transform>();
    	if(t != null)
    	{
    		ES2.Save(t,file+"?tag=transform"+i);
    	}
    	
    	//get combatstats
    	CombatStats combatStats = obj.GetComponent<CombatStats>();
    	if(combatStats)
    	{
			//save health
			ES2.Save(combatStats.Health,file+"?tag=Health"+i);
			//Save units
			ES2.Save(combatStats.units,file+"?tag=units"+i);
		}
		
    	Draggable draggable = obj.GetComponent<Draggable>();
		if(draggable)
		{
			ES2.Save(draggable.currentParentName,file+"?tag=currentParentName"+i);
			ES2.Save(draggable.itemLevel,file+"?tag=itemLevel"+i);
			ES2.Save((int)draggable.quality,file+"?tag=quality"+i);
			ES2.Save(draggable.stacks,file+"?tag=stacks"+i);
		}
    	
    	//get chestController save
    	InsideChest inside = obj.GetComponent<InsideChest>();
		if(inside)
		{
				ES2.Save(inside.itemList.Count,file+"?tag=chestitems"+i);
				for(int x=0;x<inside.itemList.Count;x++)
				{
					ES2.Save(inside.itemList[x].itemPrefabName, file+"?tag=itemPrefabName"+i+"-"+x);
					ES2.Save((int)inside.itemList[x].quality,file+"?tag=quality"+i+"-"+x);
					ES2.Save(inside.itemList[x].ItemLevel,file+"?tag=ItemLevel"+i+"-"+x);
					ES2.Save(inside.itemList[x].stacks,file+"?tag=stacks"+i+"-"+x);
					ES2.Save(inside.itemList[x].slotName,file+"?tag=slotName"+i+"-"+x);
					ES2.Save((int)inside.itemList[x].iconContents,file+"?tag=iconContents"+i+"-"+x);
				}
		}
		
		SpawnEnemy spawnUnit = obj.GetComponent<SpawnEnemy>();
		if(spawnUnit)
		{
			// A spawner is saved as spawned only when its unit is dead. With a living unit it
			// saves false, so a load does not mark it dead.
			bool spawned = spawnUnit.spawned;
			if(spawnUnit.spawned && !spawnUnit.GetSpawnedUnitIsDead())
				spawned = false;

			ES2.Save(spawned,file+"?tag=spawned"+i);
			ES2.Save(spawnUnit.Leadership,file+"?tag=spawnLeadership"+i);
			ES2.Save(spawnUnit.questNo,file+"?tag=questNo"+i);
			
			SphereCollider sc = spawnUnit.gameObject.GetComponent<SphereCollider>(); 
			// Every spawner is expected to carry a SphereCollider.
			ES2.Save(sc.radius,file+"?tag=spawnRadius"+i);
		}
	}

	/// <summary>
	/// Destroys every object tagged "DelOnLoad". It always returns null.
	/// </summary>
	public GameObject DelOnLoad()
	{
        GameObject[] objs = GameObject.FindGameObjectsWithTag("DelOnLoad");
        foreach (GameObject o in objs)
        {
				Destroy(o);
        }

		return null;
	}
	
	
	/*
	
	
	LOADING STATEMACHINE
	
	
	
	
	
	
	
	
	
	*/
	
	void DestroyInstaniatedObjects()
	{
		// Only INSTANTIATED entries holding a controller or a chest are destroyed, and party
		// members leave the party first. Entries already destroyed are skipped.
		for (int i=uniqueIDList.Count-1; i >= 0; i--)
		{
			if(uniqueIDList[i] && uniqueIDList[i].LoadTpye == SaveThis.LOADTYPE.INSTANTIATED)
			{
				ThirdPersonControllercs tpc = uniqueIDList[i].gameObject.GetComponent<ThirdPersonControllercs>();
				if(tpc)
				{
					if(tpc.gameObject.name == "Player1")
					{
						Debug.Log("PlayerPrefs is geting deleted!!");
					}
					party.RemoveFromParty(tpc.gameObject);
					Destroy(tpc.gameObject);
				}
				InsideChest chest = uniqueIDList[i].gameObject.GetComponent<InsideChest>();
				if(chest)
				{
					Destroy(chest.gameObject);
				}
			}
		}
		
		// Objects tagged "teamfightall" are destroyed whether or not they are registered.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("teamfightall");
        foreach (GameObject o in objs)
        {
			Destroy(o);
        }
	}
	
	/// <summary>
	/// Load entry point. It clears the current objects. If the save belongs to another level, it
	/// loads that level and restarts itself there; otherwise it continues with LoadScene.
	/// LoadStatus stays LOADING_FROM_DISK until FinishedLoading resets it.
	/// </summary>
	public IEnumerator StartLoadScene()
	{
		//prit a loadingscreen up!!
		Inventory.Inv.LoadingScreen.SetActive(true);

		StartCoroutine(Inventory.Inv.DelayHideLoadingScreen());
		
		LoadStatus = LOADTYPES.LOADING_FROM_DISK;
		
		steedName = string.Empty;

		Inventory.Inv.gameObject.SetActive(true);
		
		ThirdPersonControllercs tpc = party.thePlayer.GetComponent<ThirdPersonControllercs>();
		tpc.UnMount();
		tpc.dyingTime = -1;
				
		yield return new WaitForEndOfFrame();
		
		Inventory.Inv.ClearInventory();

		//destroy all characters
		DestroyInstaniatedObjects();
		enemyParty.ResetEnemyPaty();
		party.SetInCombat(false);
		
		//destroy any active deleteonloads that shouldnt persist.
		DelOnLoad();
		
		// Destroy takes effect at the end of the frame, so this wait lets the objects removed
		// above disappear before anything is loaded.
		yield return new WaitForEndOfFrame();
		
		//Check current level (different Scene)
		int LevelToLoad = ES2.Load<int>(sceneObjectFile+"?tag=Level");

		if(LevelToLoad != GameEventHandler.GE.LoadedLevel) //on a different level than we should be -loading this level now
		{
			// Instantiated and destroyed entries are dropped before the scene change. ALWAYSEXISTS
			// objects stay registered.
			PreLoadClearMostOfuniqueIDList();
			Application.LoadLevel(LevelToLoad);
			// Set by hand so that the restarted StartLoadScene sees a match and goes on to
			// LoadScene instead of loading the level again.
			GameEventHandler.GE.LoadedLevel = LevelToLoad;
			// The level change completes on a later frame. These waits give the new scene time to
			// start before the load restarts.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			StartCoroutine(StartLoadScene());
		}
		else
		{
			StartCoroutine(LoadScene());	
		}
	}
	
	private bool IsInChestOrShop(GameObject obj)
	{
		Draggable d = obj.GetComponent<Draggable>();
		
		if(d)
			return d.IsInChestOrShop();
		
		return false;
			
	}
	

	private void LoadQuests()
	{
		int questRecords = ES2.Load<int>(sceneObjectFile+"?tag=QuestCount");
		for (int i = 0; i < questRecords; i++) 
		{
			QuestManager.qm.Quests[i].completed = ES2.Load<bool>(sceneObjectFile+"?tag=QuestCompleted"+i);
			QuestManager.qm.Quests[i].ProgressKills = ES2.Load<int>(sceneObjectFile+"?tag=QuestProgressKills"+i);

		}
		
	}

	/// <summary>
	/// Restores the world from the file. The sub level is entered before objects are created, and
	/// FinishedLoading is started last.
	/// </summary>
	public IEnumerator LoadScene()
	{
		Inventory.Inv.gameObject.SetActive(true);
		
		yield return new WaitForEndOfFrame();
		
		LoadQuests();
		//Load Current Sub Level cause it might be dungeon we need to go back to from Save.
		int currentSubLevel = ES2.Load<int>(sceneObjectFile+"?tag=currentSubLevel");
		GameObject levSetting = GameObject.Find("LevelSettings");
		if(levSetting)
			levelSettings = levSetting.GetComponent<LevelSettings>();
		
		// A saved sub level other than 0 is always entered. A saved 0 is entered only when the
		// scene currently shows another sub level.
		if(currentSubLevel != 0)
		{
			if(levelSettings)
				levelSettings.EnterRoom(currentSubLevel);
			else
				Debug.Log("levelSettings doesn't exist on this Level and we are trying to enter a dungeon from load??");
		}
		else if (levelSettings && levelSettings.currentSubLevel != currentSubLevel)
		{
			levelSettings.EnterRoom(currentSubLevel);
		}
		

		ThirdPersonControllercs tpc = party.thePlayer.GetComponent<ThirdPersonControllercs>();
		
		tpc.LastRequestedAction = ACTIONS.NONE;

		//Gold
		int gold = ES2.Load<int>(sceneObjectFile+"?tag=Gold");
		Inventory.Inv.SetGold(gold);
		
		//Stats
		CombatStats stats = party.thePlayer.GetComponent<CombatStats>();
		stats.charLevel =  ES2.Load<int>(sceneObjectFile+"?tag=charLevel");
		//We add 0 exp cause this caused the needed xp to update to what it should be for this level.
		stats.experience = ES2.Load<float>(sceneObjectFile+"?tag=experience");
		stats.AddExperience(0);
		
		if(ES2.Exists(sceneObjectFile))
		{
			int sceneObjectCount = ES2.Load<int>(sceneObjectFile+"?tag=sceneObjectCount");
			// Objects are rebuilt in saved index order.
			for (int i=0; i<sceneObjectCount; i++)
			{
				//Create the prefab object.
				LoadObject(i,sceneObjectFile);
			}
		}
		
		// These run after every object is loaded, so the icons, the tooltip and the stats see the
		// restored items.
		Inventory.Inv.LinkIconsToArmies();

		FixToolTip();
		
		Inventory.Inv.ReCalcStats();

		//Load Summoned Creatures & link to player
		GameObject summonedUnit = GameObject.Find("GOLEM_mecanim");
		if(summonedUnit)
		{
			tpc.SummonedCreatures.Clear();
			tpc.SummonedCreatures.Add(summonedUnit);
			tpc.RecalulateCurrentLeadershipSummoned();
			CombatStats summonedStats = summonedUnit.GetComponent<CombatStats>();
			summonedStats.Summoner = tpc.gameObject;
		}
		
		Inventory.Inv.gameObject.SetActive(false);

		//Add a delay so everything can load & instantiate properly when teleporting!! makes sure save file reads before we go on to finishedloading which all most definetly needs to happen last!!
		StartCoroutine(FinishedLoading());
	}
	
	private void FixToolTip()
	{
        GameObject tooltip = GameObject.Find("Tooltip");
		if(tooltip)
		{
			UITooltip tip = tooltip.GetComponent<UITooltip>();
			tip.SetmInstance();
		}
		else
			Debug.Log("Can't find tooltip");
	}
	
	//i = save file arrray number of gameobject. file = savefile path name
	private Transform LoadObject(int i, string file)
	{
		//Find Prefab Name in save file
		//Create prefab
		//Set Transform
		//set rest
		string prefabName = ES2.Load<string>(file+ "?tag=prefabName"+i);
		GameObject obj = null;
		
		// An empty name leaves obj null and skips this index. "Player1" is never instantiated; the
		// existing scene object is reused. Every other name makes a new instance.
		if(prefabName == string.Empty)
		{
			Debug.Log ("prefabName is nothing!!");
		}
		else if(prefabName == "Player1")
		{
			obj = GameObject.Find(prefabName);
		}
		else if(obj == null)
		{
			obj = InstantiatePrefab(prefabName);
		}
		
		if(obj == null)
			return null;
    	
    	//get transform save if found
    	Transform t = obj.GetComponent<Transform>();
    	if(t != null)
    	{
    		// The saved values are written into the existing transform.
    		ES2.Load<Transform> (file+ "?tag=transform"+i,t);
    		
    		if(prefabName == "Player1")
    		{
    			// Translate moves in the player's local space, so this lifts the restored player
    			// 0.6 units along its own up axis.
    			t.Translate(new Vector3(0.0f, 0.6f, 0.0f));
    		}
    	}
    	
    	//get combatstats
    	if(t != null)
    	{
    		GameObject go = t.gameObject;
    		
    		CombatStats combatStats = go.GetComponent<CombatStats>();
        	if(combatStats)
        	{
        		combatStats.Health = ES2.Load<float>(file+ "?tag=Health"+i);
				combatStats.ChangeHealth(0,DAMAGETYPE.PHYSICAL,true); //this fixes a bug with not taking into account fort and not setting correct health.
        		int units = ES2.Load<int>(file+ "?tag=units"+i);
        		combatStats.ChangeUnits(units);
        		
				ThirdPersonControllercs tpc = go.GetComponent<ThirdPersonControllercs>();
				if(tpc)
				{
					
					// Other controllers are added back to the party. For the player, only the
					// steed name is read.
					if(go.name != "Player1")
					{
						party.AddToParty(go);
					}
					else
					{
						steedName = ES2.Load<string>(file+ "?tag=Steed");
					}
				}
        	}
		
			
    		Draggable draggable = go.GetComponent<Draggable>();
        	if(draggable)
        	{
				string currentParentName = ES2.Load<string>(file+"?tag=currentParentName"+i); //ex: Slot0
				
				int chestIndex = currentParentName.IndexOf("Chest"); //it's going to be an item that is in a chest.. so we need to delete it as the chest will load it back which will make a duplicate.
				
				if(chestIndex != -1)
				{
					// Returning null skips the remaining blocks for this index.
					Destroy(draggable.gameObject);
					return null;
				}
				
				int spellSlotIndex = currentParentName.IndexOf("SpellSlot");
				if(spellSlotIndex != -1)
				{
					Debug.Log("Slot Name: "+currentParentName + " SaveObj.name:"+go.name);
				}
			
				draggable.inventory = Inventory.Inv;
				// The parent is found by scene name, so slot names must be unique. If none is
				// found, the item keeps its parent but still gets level, quality and stacks.
				GameObject parentSlot = GameObject.Find(currentParentName);
				if(parentSlot)
				{
					draggable.transform.parent = parentSlot.transform;
					draggable.SetCurrentParent(parentSlot.transform);
					ContainerSlot slot = parentSlot.GetComponent<ContainerSlot>();
					slot.draggable = draggable;
					draggable.setScalePos(draggable.transform,slot);
				}
				else
				{
					Debug.Log("Cannot find parent for "+go.name+"ParentName: "+currentParentName);
				}
				int itemLevel = ES2.Load<int>(file+"?tag=itemLevel"+i);
				draggable.itemLevel = itemLevel;
				int quality = ES2.Load<int>(file+"?tag=quality"+i);
				draggable.quality = (Draggable.Quality)quality;
				int stacks = ES2.Load<int>(file+"?tag=stacks"+i);
				draggable.ChangeStacks(stacks);
				draggable.autoInit = true;
				draggable.Init();//from draggablecs 3rd kind of calling it init.
        	}
        	
			InsideChest insideChest = go.GetComponent<InsideChest>();
			if(insideChest)
			{
				    // The list is rebuilt from the file, so items the chest had before the load
				    // are dropped.
				    insideChest.itemList.Clear();
				    int chestCount = ES2.Load<int>(file+"?tag=chestitems"+i);
				    for(int x=0;x<chestCount;x++)
				    {
				    	InsideChest.Item item = new InsideChest.Item();
				    	item.itemPrefabName = ES2.Load<string>(file+"?tag=itemPrefabName"+i+"-"+x);
				    	item.quality = (Draggable.Quality)ES2.Load<int>(file+"?tag=quality"+i+"-"+x);
				    	item.ItemLevel = ES2.Load<int>(file+"?tag=ItemLevel"+i+"-"+x);
				    	item.stacks = ES2.Load<int>(file+"?tag=stacks"+i+"-"+x);
			        	item.slotName = ES2.Load<string>(file+"?tag=slotName"+i+"-"+x);
			        	item.iconContents = (InsideChest.ICONCONTENTS)ES2.Load<int>(file+"?tag=iconContents"+i+"-"+x);
				    	
				    	insideChest.itemList.Add(item);
				    }

			}
			
			SpawnEnemy spawnEnemy = go.GetComponent<SpawnEnemy>();
			if(spawnEnemy)
			{
				spawnEnemy.spawned = ES2.Load<bool>(file+ "?tag=spawned"+i);
				spawnEnemy.Leadership = ES2.Load<float>(file+ "?tag=spawnLeadership"+i);
				spawnEnemy.questNo = ES2.Load<int>(file+ "?tag=questNo"+i);
				SphereCollider sc = spawnEnemy.gameObject.GetComponent<SphereCollider>(); 
				sc.radius =  ES2.Load<float>(file+ "?tag=spawnRadius"+i);
				// Only spawners saved with a dead unit are marked dead, and only after spawned has
				// been set.
				if(spawnEnemy.spawned)
				{
					spawnEnemy.SetSpawnedUnitIsDead(true);//has to be after spawn for loads which is why we do it here.
					spawnEnemy.OnLoaded();
				}
			}
    		
    	}
    	return t;
	}
	
	/// <summary>
	/// Throws when the name is not in prefabs, or when the prefab lacks SaveThis. The new instance
	/// registers itself in SaveThis.Start, so it is not in uniqueIDList right away.
	/// </summary>
	public GameObject InstantiatePrefab(string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = FindPrefabWithName(prefabName);
		
		if(prefab == null)
			throw new System.Exception("Cannot instantiate prefab: No such prefab exists. - Manually add the Prefab to the prefabs list in McUniqueObjectManager name = "+prefabName);
		
		if(prefab.GetComponent<SaveThis>() == null)
			throw new System.Exception("Can't instantiate a prefab which has no SaveThis attached. -"+prefab.name);
		
		return Instantiate(prefab, position, rotation) as GameObject;
	}

	public GameObject InstantiatePrefab(string prefabName)
	{
		return InstantiatePrefab(prefabName, Vector3.zero, Quaternion.identity);
	}

	/// <summary>
	/// With duplicate names the last match wins. If nothing matches, it returns null.
	/// </summary>
	public GameObject FindPrefabWithName(string prefabName)
	{
		GameObject ret = null;
		
		for (int i=0; i<prefabs.Count; i++)
		{
			if(prefabs[i] && prefabs[i].name == prefabName)
			{
				ret = prefabs[i];
			}
		}
		
		return ret;
	}
	
	private bool FindSaveThis(SaveThis findSaveThis)
	{
		foreach (SaveThis saveThis in uniqueIDList)
		{
			if(saveThis == findSaveThis)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Walks backwards so that RemoveAt never skips an entry. Null entries belong to destroyed
	/// objects.
	/// </summary>
	public void PreLoadClearMostOfuniqueIDList()
	{
		//clear uniqueidlist of all except always exist (hero-name-itemnames)
		for (int i=uniqueIDList.Count-1; i >= 0; i--)
		{
			if(uniqueIDList[i])
			{
				if(uniqueIDList[i].LoadTpye == SaveThis.LOADTYPE.INSTANTIATED)
				{
					uniqueIDList.RemoveAt(i);
				}
			}
			else
			{
				uniqueIDList.RemoveAt(i);
			}
		}
	}

	
	/// <summary>
	/// Three frame ends pass before the player is raised 500 units and LoadStatus returns to
	/// NOTLOADING. After one more, the loading screen hides and the player goes back to pos.
	/// </summary>
	private IEnumerator FinishedLoading()
	{
		//This delay gives enough time for everything to load.. Its really messed up cause teawaking can start within this time span.
		//If cause problems need to make this stop from doing bad things.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		//Force Interface to not go invisible when loading!! this means its not cheap to remove gameobjects
		Vector3 pos = party.thePlayer.transform.position;
		party.thePlayer.transform.Translate(0.0f,500.0f,0.0f);
		
		LoadStatus = LOADTYPES.NOTLOADING;
		yield return new WaitForEndOfFrame();
		Inventory.Inv.LoadingScreen.SetActive(false);
		party.thePlayer.transform.position = pos;
				
		GameObject QuestBox = GameObject.Find("Window 1 (Interaction)");
		if(QuestBox)
		{
			QuestBox.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the load type and starts FinishedLoading, which resets it to NOTLOADING a few frames
	/// later. Instantiated entries with a controller or a Draggable stay registered.
	/// </summary>
	public void PreLeveLoad(LOADTYPES load)
	{
		LoadStatus = load;
		
		StartCoroutine(FinishedLoading());
		
		//clear uniqueidlist of all except always exist (hero-name-itemnames)
		for (int i=uniqueIDList.Count-1; i >= 0; i--)
		{
			if(uniqueIDList[i])
			{
				if(uniqueIDList[i].LoadTpye == SaveThis.LOADTYPE.INSTANTIATED)
				{
					//some instances such as inside chest will lose things in inventory on load with following lines disabled.... apart from creatures which will add thousands of creatures to unscene, so only delete if NOT a unit
					ThirdPersonControllercs tpc = uniqueIDList[i].gameObject.GetComponent<ThirdPersonControllercs>();
					Draggable d = uniqueIDList[i].gameObject.GetComponent<Draggable>();
					if(tpc || d)
						continue; //do nothing!! dont delete as it breaks everything

					Destroy(uniqueIDList[i]);
					uniqueIDList.RemoveAt(i);
				}
			}
			else
			{
				uniqueIDList.RemoveAt(i);
			}
		}
	}
}
