using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton that survives scene loads and holds gold, the loot tables and the state of the
/// buy/split exchange window.
/// </summary>
public class Inventory : MonoBehaviour {
	
	[HideInInspector]
    public static Inventory Inv = null;
    public int Gold = 1000;
    public List<GameObject> Items; //all possible items in the game
    public List<GameObject> ArmyIcons; //all possible armies that can drop from chests
    private List<GameObject> statSlots; //all the slots that change "Stats"
    public GameObject LoadingScreen, GenericItem,
        ChestPrefab;
    public UILabel CharacterSheet;
    public GameObject currentlyShowing = null; //ie.. a chests inventory - stop the chest from spawning multiple times -
                                               // use its current instantiated "container inventory as a dynamic
    public GameObject InventoryOwner = null; //set to a ContainerInventory object on open
    public GameObject Exchange;
    Party party;
    GameObject godJect;
    public UILabel helpBox;
    public HelpBox helpBoxscript;
    public UILabel goldLabel, CostOfOneLabel,
        AvailableLabel, TotalCostLabel,
        NumberBuyingLabel;
    public UIScrollBar exchangeScrollBar;
    public UISprite itemIcon;
    GameObject DestinationSlot; //destination of the dragged item
    GameObject FromSlot; //origin of dragged item
    public GameObject tempSlot; //slot used for replacement armies
	private int costOfOne = 1;
	private int Available = 1000;
	private int numberBuying = 1;
    private int itemCounter;

    void Awake()
    {
        // The first instance becomes Inv and is kept across scene loads; any later copy destroys
        // itself, so only one gold total exists.
        if (Inv == null)
        {
            DontDestroyOnLoad(gameObject);
            Inv = this;
        }
        else if (Inv != this)
        {
            Destroy(gameObject);
        }
    }
    //this HAD to be done - for some reason if I collect the stat icons on start each frame, there will
    //be a frame where the stats wont get collected, and the character sheet will be lost.
    IEnumerator SlowStart()
    {
        yield return new WaitForSeconds(0.15f);
        ReCalcStats();
        // The window is hidden only after stats are collected: FindGameObjectsWithTag finds active
        // objects only, so Start must run while the slots are active.
        gameObject.SetActive(false);
    }
    void Start()
    {
        godJect = GameObject.Find("Godject");
        party = godJect.GetComponent<Party>();
        statSlots = new List<GameObject>();
        // Stat slots are gathered once; a slot created later is never counted by ReCalcStats.
        GameObject[] ss = GameObject.FindGameObjectsWithTag("StatSlot");
        foreach (GameObject s in ss)
        {
            statSlots.Add(s);
        }
        StartCoroutine(SlowStart());
        goldLabel.text = Gold.ToString();
    }
    public void SetGold(int newGold)
    {
        Gold = newGold;
        goldLabel.text = Gold.ToString();
    }
    /// <summary>
    /// BuyIt subtracts whatever Cost it gets, so callers must check affordability first.
    /// </summary>
    public void BuyIt(int Cost)
    {
        Gold -= Cost;
        goldLabel.text = Gold.ToString();

    }
    public void SellIt(int Sell)
    {
        Gold += Sell;
        goldLabel.text = Gold.ToString();
    }

    public void setHelpBox(string msg, bool success)
    {
        if (!success)
        {
            MasterAudio.PlaySound("Rumble");
        }
        else
        {
            MasterAudio.PlaySound("Success");
        }
        // The sound always plays; the message shows only if helpBoxscript is assigned.
        if(helpBoxscript)
        { //new help box script exists
            helpBoxscript.SetText(msg);
        }
    }
    void OnEnable()
    {
        helpBox.text = string.Empty;
    }

    private void DestoryContainerContents(GameObject Slot) //finds a ContainerSlot type and destroys the slots contents
    {
        // The reference is cleared as well, because Destroy is deferred to the end of the frame
        // and the slot must read as empty at once.
        ContainerSlot container = Slot.GetComponent<ContainerSlot>();
        if (container.draggable)
        {
            Destroy(container.draggable.gameObject);
            container.draggable = null;
        }
    }
    private void DestorySlotsOfTag(string Tag)
    {
        GameObject[] slots = GameObject.FindGameObjectsWithTag(Tag); //find all the containers with this tag
        foreach (GameObject slot in slots)
        {
            DestoryContainerContents(slot);
        }
    }
    /// <summary>
    /// Found by tag, so only active slots are cleared.
    /// </summary>
    public void ClearInventory() //destroy the contents of the backpack and any "open" windows
    {
        DestorySlotsOfTag("ChestContainer");
        DestorySlotsOfTag("Backpack");
        DestorySlotsOfTag("DeployedArmySlot");
        DestorySlotsOfTag("StatSlot");
    }
    public void LinkIconsToArmies()
    {
        GameObject[] slots = GameObject.FindGameObjectsWithTag("DeployedArmySlot"); //find all the deployed army containers
        foreach (GameObject slot in slots)
        {
            ContainerSlot container = slot.GetComponent<ContainerSlot>();
            if (container.draggable)
            {
                party.LinkIconToArmy(container.draggable.ArmyPrefab, container.draggable.gameObject);
            }
        }
    }
    //I can do this because this game isnt multiplayer and you will never have more than 1
    //of any item stats
    //duplication is not allowed

	public void ReCalcStats(){
        //reset player stats to base values
        CombatStats playerStats = party.thePlayer.GetComponent<CombatStats>();
        // Starting from base values on each call keeps repeated calls from stacking the same
        // bonuses.
        playerStats.ResetStatsToBaseValues();

		for(int i = 0; i < statSlots.Count; i++){
			ContainerSlot container = statSlots[i].GetComponent<ContainerSlot>();
			if(container.draggable){ //if this slot contains an item with stats add them to player

				for(int c = 0; c < container.draggable.baseStats.Count; c++){
					CharStats aStat = container.draggable.baseStats[c];
					//special case stats start here - as this is the only place they are applied you need to remove them here .. 
					//as in CloseInventory() recalcStats() is not called
					switch(aStat.id){
					case CharStats.Identifier.Health:
						playerStats.MaxHealth += aStat.amount;
						break;
					case CharStats.Identifier.Attack:
						playerStats.totalPhysicalDamage += aStat.amount;
						break;
					case CharStats.Identifier.Magic:
						playerStats.totalMagicDamage += aStat.amount;
						// This is assigned, not added, so after all slots it equals
						// totalMagicDamage whatever the slot order.
						playerStats.magicDamgePerUnit = playerStats.totalMagicDamage;
						break;
					case CharStats.Identifier.Physical_Defense:
						// Defense amounts are percentages in float form: an amount of 25 adds
						// 0.25.
						playerStats.currentPhysicalDefence += aStat.amount / 100.0f;
						break;
					case CharStats.Identifier.Magic_Defense:
						playerStats.currentMagicDefence += aStat.amount / 100.0f;
						break;
					case CharStats.Identifier.Leadership:
						playerStats.Leadership += aStat.amount;
						playerStats.TotalLeadership += aStat.amount;
						break;
					case CharStats.Identifier.Summon:
						playerStats.TotalSummoningLeadership += aStat.amount;
						break;
					}
					//special case stats end here

				}
			}
		}
		string sheet = playerStats.StatsToText();
		CharacterSheet.text = sheet;
	}

	/// <summary>
	/// Finds a random army of a specified item level
	/// </summary>
	/// <returns>The random army.</returns>
	/// <param name="itemLevel">Item level.</param>
	public GameObject FindRandomArmy(int itemLevel)
	{
        List<GameObject> armyCandidates = new List<GameObject>(); //candidates - armies that match level range
		for(int i = 0; i < ArmyIcons.Count; i ++)
		{
			Draggable drag = ArmyIcons[i].GetComponent<Draggable>();
			// Both ends of the level range are inclusive.
			if(itemLevel >= drag.usableLevelRangeLow && itemLevel <= drag.usableLevelRangeHigh)
			{
                armyCandidates.Add(ArmyIcons[i]);
			}
		}


        if (armyCandidates.Count <= 0)
        {
            Debug.Log("no Armies exist in this level bracket ???");
            return null;
        }
        // The int overload of Random.Range excludes its maximum, so any index from 0 to Count - 1
        // can come out.
        return armyCandidates[Random.Range(0, armyCandidates.Count)];
	}

    public GameObject FindRandomItem(int itemLevel)
    {
        List<GameObject> candidates = new List<GameObject>(); //candidates - this doesnt have to be a list
        for (int i = 0; i < Items.Count; i++)
        {
            Draggable drag = Items[i].GetComponent<Draggable>();
            if (itemLevel >= drag.usableLevelRangeLow && itemLevel <= drag.usableLevelRangeHigh)
            {
                candidates.Add(Items[i]);
            }
        }
        if (candidates.Count <= 0)
        {
            Debug.Log("no Items exist in this level bracket? item.level = " + itemLevel);
            return null;
        }
        return candidates[Random.Range(0, candidates.Count)];
    }

    /// <summary>
    /// Returns null when no ChestPrefab is set. Each item's slotName must name a child slot of
    /// ChestPrefab.
    /// </summary>
    public GameObject CreateChestInventory(InsideChest insideChest) {
        if (ChestPrefab)
        {
            GameObject ChestUI = (GameObject)Instantiate(ChestPrefab, Vector3.zero, transform.rotation);
            ChestUI.transform.parent = transform; //sent it as a child of the inventory controller
            ChestUI.transform.localScale = Vector3.one;

            if (insideChest.itemList.Count > 12)
            {//each chest has 12 spots - uses the item list up to 12 if more were in the list ... spawn would crash
                Debug.Log("chest has too many items");
            }
            
            for (int i = 0; i < insideChest.itemList.Count; i++)
            {
                GameObject createdItem = InstatiateItem(insideChest.itemList[i]);
                Transform slotChildTransform = ChestUI.transform.Find(insideChest.itemList[i].slotName);
                createdItem.transform.parent = slotChildTransform;
                // Icons in chest slots are shown at half scale.
                createdItem.transform.localScale = Vector3.one * 0.5f;
                createdItem.transform.localPosition = Vector3.zero;
                ContainerSlot container = slotChildTransform.GetComponent<ContainerSlot>();
                container.draggable = createdItem.GetComponent<Draggable>();
                // Records the home slot so later drags can tell where the icon came from.
                container.draggable.SetCurrentParent(createdItem.transform.parent); //important to track changes

            }

            if (insideChest.vendorType == InsideChest.VendorType.Shop)
            {
                // Converted only after filling, so every slot already holds its item.
                ConvertChestToShop(ChestUI); //convert a [Chest] proper into a [Shop]
            }

            return ChestUI;
        }
        return null;

    }
    /// <summary>
    /// Creates a random item object which can be configured and dropped by what ever
    /// </summary>
    public InsideChest.Item CreateRandomItem(Draggable.Quality lowQualityLevel, Draggable.Quality highQualityLevel, 
        int ItemLevelLow, int ItemLevelHigh, int stacks = 1, string slotName = "",
        InsideChest.ICONCONTENTS contents = InsideChest.ICONCONTENTS.MIXED
        )
    {
        InsideChest.Item item = new InsideChest.Item();
        // The int overload excludes the maximum: a range of 1 to 5 gives levels 1 to 4, and equal
        // bounds always give that bound.
        item.ItemLevel = Random.Range(ItemLevelLow, ItemLevelHigh);
        item.quality = (Draggable.Quality)Random.Range((int)lowQualityLevel, (int)highQualityLevel);
        item.stacks = stacks;
        // Gives 0, 1 or 2; with MIXED, 0 and 1 mean an item and 2 an army, so about two thirds of
        // drops are items.
        int randomIconContents = Random.Range(0, 3);
        if(contents == InsideChest.ICONCONTENTS.ITEM)
        {
            randomIconContents = 0;//0 is str8 item
        }
        else if (contents == InsideChest.ICONCONTENTS.ARMY)
        {
            randomIconContents = 2;
        }
        GameObject prefabToAssign;
        if (randomIconContents <= 1)
        {//mostly items
            prefabToAssign = FindRandomItem(item.ItemLevel);
            item.iconContents = InsideChest.ICONCONTENTS.ITEM;
        }
        else
        {
            prefabToAssign = FindRandomArmy(item.ItemLevel);
            // No army covers the rolled level: an item of the same level and quality drops instead.
            if (prefabToAssign == null)
            {
                return CreateRandomItem(item.quality, item.quality, item.ItemLevel, item.ItemLevel, stacks, slotName, InsideChest.ICONCONTENTS.ITEM);
            }
            item.iconContents = InsideChest.ICONCONTENTS.ARMY;
            Draggable dragTemp = prefabToAssign.GetComponent<Draggable>();
            CombatStats combatStats = dragTemp.ArmyPrefab.GetComponent<CombatStats>();
            if (combatStats)
            {
                // Stack size grows with level and shrinks with unit cost: level 10 and
                // baseLeadership 50 give 10 * 35 / 50 = 7 units, truncated.
                item.stacks = (int)(item.ItemLevel * 35f / combatStats.baseLeadership);
            }
            else
            {
                Debug.Log(prefabToAssign.name + " can't get combatstats - Army icon might be missing an army prefab?");
                item.stacks = (int)(item.ItemLevel / 10f); //give a pittance - its an error case but still functions
            }
            // Truncation can give 0, so an army drop always has at least one unit.
            if (item.stacks <= 0)
            {
                item.stacks = 1;
            }
            // The rolled level is used only to pick the army and its size; the stored army is
            // always Sturdy at level 1.
            item.quality = Draggable.Quality.Sturdy;
            item.ItemLevel = 1;
        }
        
        // Stored by name; InstatiateItem later finds the prefab by an exact name match.
        item.itemPrefabName = prefabToAssign.name;
        item.slotName = slotName;
        
        return item;
    }

    public GameObject FindItemPrefab(string prefabName)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].name == prefabName)
            {
                return Items[i];
            }
        }
        return null;
    }
    public GameObject FindArmyPrefab(string prefabName)
    {
        for (int i = 0; i < ArmyIcons.Count; i++)
        {
            if (ArmyIcons[i].name == prefabName)
            {
                return ArmyIcons[i];
            }
        }
        return null;
    }
    public GameObject InstatiateItem(InsideChest.Item item)
    {
        GameObject selectedPrefab = null;
        
        // Only ITEM and ARMY match a branch, so an item still marked MIXED gets no prefab and the
        // method returns null.
        if (item.iconContents == InsideChest.ICONCONTENTS.ITEM)
        {
            selectedPrefab = FindItemPrefab(item.itemPrefabName);
        }
        else if(item.iconContents == InsideChest.ICONCONTENTS.ARMY)
        {
            selectedPrefab = FindArmyPrefab(item.itemPrefabName);
        }

        if (selectedPrefab != null)
        {
            GameObject newItem = (GameObject)Instantiate(selectedPrefab, Vector3.zero, transform.rotation);
            Draggable dragRef = newItem.GetComponent<Draggable>();
            dragRef.quality = item.quality;
            dragRef.stacks = item.stacks;
            dragRef.itemLevel = item.ItemLevel;
            dragRef.PlayerStats = party.thePlayer.GetComponent<CombatStats>();
            dragRef.CharacterSheet = CharacterSheet;
            // Init runs after quality, stacks and level are copied, so it sees the rolled values.
            dragRef.Init();
            return newItem;
        }
        Debug.Log("(InstatiateItem) Cannot find :" + item.itemPrefabName);
        return null;

    }
    public void ConvertChestToShop(GameObject Shop)
    {
        // Marks every active ChestContainer as a shop, not only the slots under Shop.
        GameObject[] ss = GameObject.FindGameObjectsWithTag("ChestContainer");
        foreach (GameObject s in ss)
        {
            ContainerSlot container = s.GetComponent<ContainerSlot>();
            container.vendorType = InsideChest.VendorType.Shop; //convert the vendor type
        }
        Transform slotTransform = Shop.transform.Find("SlotType");
        UILabel label = slotTransform.GetComponent<UILabel>();
        label.text = "Shop";
        Shop.name = "Shop";
    }
    public int CountChestItems()
    {
        int ItemsCount = 0;
        GameObject[] ss = GameObject.FindGameObjectsWithTag("ChestContainer");
        foreach (GameObject s in ss)
        {
            
            // A slot counts as filled when it has any child at all.
            if (s.transform.childCount > 0)
            {
                 ItemsCount++;
            }
        }
        return ItemsCount;
    }
    /// <summary>
    /// Appends to itemList without clearing it; CloseInventory clears it first so items are not
    /// stored twice.
    /// </summary>
    public int RestoreItemsToChest(InsideChest insideChest)
    {
        int ItemsCount = 0;
        GameObject[] ss = GameObject.FindGameObjectsWithTag("ChestContainer");
        foreach (GameObject s in ss)
        {

            if (s.transform.childCount > 0)
            {
                ContainerSlot container = s.GetComponent<ContainerSlot>();
                if (container.draggable)
                {
                    InsideChest.Item itemData = new InsideChest.Item();
                    itemData.itemPrefabName = container.draggable.gameObject.name;
                    itemData.quality = container.draggable.quality;
                    itemData.ItemLevel = container.draggable.itemLevel;//might be important to hold on to.
                    itemData.stacks = container.draggable.stacks;
                    itemData.slotName = s.name;
                    // Army icons are told apart by their slot type; everything else is stored as
                    // an item.
                    if(container.draggable.slot == Draggable.Slot.Army){
                        itemData.iconContents = InsideChest.ICONCONTENTS.ARMY;
                    }
                    else
                    {
                        itemData.iconContents = InsideChest.ICONCONTENTS.ITEM;
                    }
                    insideChest.itemList.Add(itemData);
                }
            }
        }
        //just in case - redundant
        return ItemsCount;
    }
    public void CloseInventory()
    {
        UITooltip.ShowText(null);
        if (currentlyShowing)
        {//only true if something is open
            /**Create a list of items in the chest, close the chest down, **/
            
            InsideChest insideChest = InventoryOwner.GetComponent<InsideChest>();
            // The contents are saved before the window is destroyed, because the slots are its
            // children.
            insideChest.itemList.Clear(); //empty out the old list of stuff
            RestoreItemsToChest(insideChest);

            Destroy(currentlyShowing);
            currentlyShowing = null;
            InventoryOwner = null;
            Exchange.SetActive(false);
        }
    }
    public void RemoveArmy(GameObject ArmyToRemove)
    {
        party.RemoveFromParty(ArmyToRemove);
    }
    public GameObject CreateArmy(GameObject ArmyToSpawn, int units, GameObject charIcon)
    {
        //follow the player if their exists a player .. if the game has started
        Vector3 dropLocation = party.thePlayer.transform.position;
        // The army spawns one unit to the player's right.
        dropLocation.x++;
        GameObject NewArmy = party.CreatePartyMember(ArmyToSpawn, units, dropLocation, true, charIcon);
        return NewArmy;
    }
    public bool GetInCombat()
    {
        ThirdPersonControllercs playerController = party.thePlayer.GetComponent<ThirdPersonControllercs>();
        //note the player attack player behavior handles the status change slightly different
        //,in that it is active while punching and has not timer
        return playerController.GetInCombat();
    }
    public int GetPlayerLeadership()
    {
        CombatStats stats = party.thePlayer.GetComponent<CombatStats>();
        return (int)stats.Leadership;
    }
    public void OnScrollBarChange()
    {
        Debug.Log(" scrollBarChange ");
        // The bar value runs from 0 to 1 and is truncated: 0.5 with 7 available buys 3.
        numberBuying = (int)(exchangeScrollBar.value * Available);
        TotalCostLabel.text = (costOfOne * numberBuying).ToString();
        NumberBuyingLabel.text = numberBuying.ToString();
        // Available + 1 steps gives one step per unit: 10 available gives 11 stops, 0 to 10.
        exchangeScrollBar.numberOfSteps = Available + 1;
    }
	private GameObject CreateNewIcon(int Stacks, GameObject IconToClone, GameObject destinationSlot){
        GameObject newIcon = (GameObject)Instantiate(IconToClone, Vector3.zero, transform.rotation);
		// Removing the suffix lets the icon's name match its prefab name in the name lookups.
		newIcon.name = newIcon.name.Replace("(Clone)", string.Empty); //for ease of comparison .. names frequently used below
        Draggable newDrag = newIcon.GetComponent<Draggable>();
                        
        //needed to work - in ReCalcStats
        newDrag.ChangeStacks(Mathf.Abs(Stacks));
        newDrag.autoInit = true;
        // Start is called directly so tooltips are set before the icon is placed; the icon is
        // placed only when a destination is given.
        newDrag.Start();
        //startup needed to assign the proper tooltips
        if (destinationSlot)
        {
            newDrag.PlaceNewItemInSlot(newDrag.gameObject, destinationSlot);
        }
		return newIcon;
	}
	public void AcceptExchange(){
		// Recomputed from the bar so the purchase matches what the player last saw.
		numberBuying = (int)(exchangeScrollBar.value * Available);
		int cost = costOfOne * numberBuying;
		// Buying none closes the window with gold and both slots unchanged.
		if(numberBuying == 0)
        {
			Exchange.SetActive(false);
			return;
		}
		ContainerSlot fromSlotCheck = FromSlot.GetComponent<ContainerSlot>();	
		Draggable fromIcon = fromSlotCheck.draggable;
		// Taking the whole stack moves the icon itself; otherwise the source shrinks and a new
		// icon with the bought count goes to the destination. With price 5, buying 3 of 10 leaves
		// 7 behind and costs 15.
		if(fromIcon.stacks == numberBuying){
			fromIcon.transform.parent = DestinationSlot.transform;
			// Set only around OnDragEnd and then restored.
			fromIcon.ignoreShift = true; //incorrect tooltip behavior
            fromIcon.OnDragEnd();
			fromIcon.ignoreShift = false; //resume normal behavior
			BuyIt(cost);
		}
		else{
			//remove from the chest and create  new item ontop of the current one in the player inventory
			fromIcon.ChangeStacks(fromIcon.stacks - numberBuying);
			CreateNewIcon(numberBuying,fromIcon.gameObject,DestinationSlot);
			//a persons stacks follow them now
			BuyIt(cost);
		}
		Exchange.SetActive(false);
	}
    public void SendInitialExchangeData(Draggable fromDraggable)
    {
        Exchange.SetActive(true);
        CostOfOneLabel.text = costOfOne.ToString();
        AvailableLabel.text = Available.ToString();
        TotalCostLabel.text = (costOfOne * Available).ToString();
        NumberBuyingLabel.text = Available.ToString();
        exchangeScrollBar.numberOfSteps = Available + 1;
        exchangeScrollBar.value = 1.0f;
        itemIcon.spriteName = fromDraggable.gameObject.GetComponent<UISprite>().spriteName;
    }
	public void OpenExchange(GameObject From, GameObject Destination){
		FromSlot = From;
		DestinationSlot = Destination;

        ContainerSlot destSlotCheck = Destination.GetComponent<ContainerSlot>();
		ContainerSlot fromSlotCheck = From.GetComponent<ContainerSlot>();		
		Draggable destinationIcon = destSlotCheck.draggable;
		Draggable fromIcon = fromSlotCheck.draggable;

		// The exchange opens only onto an empty destination slot.
		if(destinationIcon == null)
        {
            int MaxAfforadable = int.MaxValue;
			//check what the the source is here ..
			if(fromSlotCheck.vendorType == InsideChest.VendorType.Shop)
            {
				costOfOne = fromIcon.priceOfOne;
				Available = 1000;
				// Integer division: 1000 gold at a price of 30 allows 33 units.
				MaxAfforadable = Gold/(fromIcon.priceOfOne);
				// Only army icons open the exchange from a shop; other shop items leave the window
				// closed.
				switch(fromIcon.slot)
                {
                    case Draggable.Slot.Army:
                        int MaxUnits = MaxAfforadable;

                        // Dropping into an army slot is also capped by the player's leadership,
                        // whichever cap is lower.
                        if (destSlotCheck.slot == Draggable.Slot.Army)
                        {
                            MaxUnits = fromIcon.GetMaxUnitsFromLeadership();
                            if(MaxAfforadable < MaxUnits)
                            {
                                MaxUnits = MaxAfforadable;
                            }
                        }
                        // Available ends as the smallest of stack size, affordable units and, for
                        // army slots, the leadership cap.
                        if(MaxUnits >= fromIcon.stacks)
                        {
                            Available = fromIcon.stacks;
                        }
                        else
                        {
                            Available = MaxUnits;
                        }
                        SendInitialExchangeData(fromIcon);
                        break;
                }
			}
			else if(fromSlotCheck.vendorType == InsideChest.VendorType.Chest)
            {
				Available = fromIcon.stacks;
				// Taking from a chest is free, and the whole stack is offered.
				costOfOne = 0;
                SendInitialExchangeData(fromIcon);
			}
		}
	}
    //the order items are put into the list, and the order icons are pulled from the list need to be the same
    //I assume they will be so follow that rule - but also remember you dont have a max list size
    //bug - if you fill up the slots somehow you cant undeploy armies and free up a spot
    public GameObject CreateAndDeployCharacterIcon(GameObject instanceArmy)
	{
		for(int i = 0; i < ArmyIcons.Count;i++){
			// Armies are matched to icons by name, so the army instance must carry its icon's
			// name.
			if(ArmyIcons[i].name == instanceArmy.name){
                //here find "replacement army spot" 
                ContainerSlot container = FindDeployableArmySlot(ArmyIcons[i].name);
                if (container != null)
                {
                    if(container.draggable == null){
                        //only spawn in a replacement if the proper one isnt there ...
                        //create temp character icon then stick it in the temp spot
                        CombatStats selectedArmyCombatStats = instanceArmy.GetComponent<CombatStats>();
                        // The new icon is built in tempSlot first, then dropped onto the deployed
                        // slot.
                        GameObject createdArmyIcon = CreateNewIcon(selectedArmyCombatStats.units, ArmyIcons[i], tempSlot);

                        //hold the one you killed on top of the slot in backpack
                        //move the new army into the deployable slot

                        createdArmyIcon.transform.parent = container.transform;
                        Draggable DragItem = createdArmyIcon.GetComponent<Draggable>();
                        DragItem.OnDragEnd();
                        //if the slot isnt empty .. have to move this back to the backpack eventually too
                        ContainerSlot containerTemp = tempSlot.GetComponent<ContainerSlot>();
                        // Anything left registered in tempSlot after the drop goes to the first
                        // free backpack slot.
                        if (containerTemp.draggable)
                        {
                            GameObject AvailableArmySlot = FindAvailableBackpackSpace();
                            if (AvailableArmySlot)
                            {
                                containerTemp.draggable.transform.parent = AvailableArmySlot.transform;
                                containerTemp.draggable.OnDragEnd();
                            }
                            else
                            { /**rare occurence - could give a little gold, could create a fake empty spot **/
                                // With the backpack full, the leftover icon is removed.
                                containerTemp.draggable.RemoveIcon(true);

                            }

                        }
                    }
                }
                else
                { //no room attach it to an empty backpack spot then ...
                    GameObject AvailableBackpackSpot = FindAvailableBackpackSpace();
                    if (AvailableBackpackSpot)
                    {
                        CombatStats selectedArmyCombatStats = instanceArmy.GetComponent<CombatStats>(); //need to know its level
                        CreateNewIcon(selectedArmyCombatStats.units, ArmyIcons[i], AvailableBackpackSpot);
                    }
                    else
                    {
                        return null; //nothing available to send
                    }
                }
			}
		}
		return null;
	}
    public GameObject FindAvailableBackpackSpace()
    {
        // Returns the first empty slot in the order Unity returns them, or null when the backpack
        // is full.
        GameObject[] ss = GameObject.FindGameObjectsWithTag("Backpack");
        foreach (GameObject s in ss)
        {
			ContainerSlot container = s.GetComponent<ContainerSlot>();
            if (container.draggable == null)
            {
                return s;
            }
		}
		//we found no avaialbe spots - maybe do something here down the road
		return null;
	}
	public ContainerSlot FindDeployableArmySlot(string newIconName){ //should return null when nothing is found
        GameObject[] ss = GameObject.FindGameObjectsWithTag("DeployedArmySlot");
        foreach (GameObject s in ss)
        {
			ContainerSlot container = s.GetComponent<ContainerSlot>();
            if (container.draggable == null)
            {
                return container;
            }
		}
		//okay no empty slots found .. see if any armies
		//are the same we want above ..
        foreach (GameObject s in ss)
        {
			ContainerSlot container = s.GetComponent<ContainerSlot>();
            if (container.draggable)
            {
                if ( container.draggable.gameObject.name == newIconName)
                {
                    return container;
                }
            }
		}
        return null; //nothing available
    }

    /// <summary>
    /// delays hiding the loading screen slightly (think 1 - 5ish frames ...)
    /// </summary>
    public IEnumerator DelayHideLoadingScreen() //waits a few extra frames to make sure everything is loaded
    {
        // Twelve end-of-frame waits give the scene time to finish loading before the screens are
        // hidden.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Find returns only active objects, and both hides are null-checked, so running this a
        // second time does nothing.
        GameObject backgroundLoading = GameObject.Find("BackgroundLoading");
        if (backgroundLoading)
        {
            backgroundLoading.SetActive(false);
        }
        
        if(LoadingScreen)
        {
            LoadingScreen.SetActive(false);
        }
    }
}
