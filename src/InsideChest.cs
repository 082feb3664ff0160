using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A chest or a shop in the world. Clicking it opens its window (Inventory.CreateChestInventory)
/// filled from itemList; Inventory.CloseInventory writes the window's contents back to itemList.
/// An entry with no itemPrefabName is random loot: it is rolled once, the first time the chest
/// opens, at its quality and ItemLevel (iconContents picks an item, an army or either).
/// </summary>
public class InsideChest : MonoBehaviour {

    public enum VendorType
    {
        Chest, Shop
    }

    public enum ICONCONTENTS
    {
        ITEM, ARMY, MIXED
    }

    [System.Serializable]
    public class Item
    {
        public string itemPrefabName = string.Empty; //name of the icon prefab in Inventory.Items or ArmyIcons
        public Draggable.Quality quality = Draggable.Quality.Sturdy;
        public int ItemLevel = 1;
        public int stacks = 1;
        public string slotName = string.Empty; //child slot of the chest window it goes in
        public ICONCONTENTS iconContents = ICONCONTENTS.ITEM;
    }

    public List<Item> itemList = new List<Item>();
    public VendorType vendorType = VendorType.Chest;

    void OnClick()
    {
        GameEventHandler.GE.LeftButtonHandled = true; //the click is not an attack
        OpenChest();
    }

    void OpenChest()
    {
        Inventory inventory = Inventory.Inv;
        // The window is a child of the inventory and its slots are found by tag, so the inventory
        // has to be active before anything is stored or shown.
        inventory.gameObject.SetActive(true);

        if (inventory.currentlyShowing)
        {
            if (inventory.InventoryOwner == gameObject)
            {
                return; //already open
            }
            // Another chest is open: store its contents, then hide its window at once so its
            // slots are not found again before it is destroyed at the end of the frame.
            GameObject otherWindow = inventory.currentlyShowing;
            inventory.CloseInventory();
            otherWindow.SetActive(false);
        }

        RollRandomItems(inventory);

        inventory.currentlyShowing = inventory.CreateChestInventory(this);
        if (inventory.currentlyShowing)
        {
            inventory.InventoryOwner = gameObject;
        }
    }

    //rolled entries replace the random ones, so the chest keeps the same loot from then on
    void RollRandomItems(Inventory inventory)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            Item item = itemList[i];
            if (string.IsNullOrEmpty(item.itemPrefabName))
            {
                itemList[i] = inventory.CreateRandomItem(item.quality, item.quality,
                    item.ItemLevel, item.ItemLevel, item.stacks, item.slotName, item.iconContents);
            }
        }
    }
}
