using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An inventory icon: an item with stats or an army. NGUI drags it and, once it has put the icon
/// under the slot it was dropped on, calls OnDragEnd, which applies the drop rules. The icon
/// remembers the slot it came from (SetCurrentParent), so a refused drop sends it back there.
/// </summary>
public class Draggable : MonoBehaviour {

    public enum Quality
    {
        Broken, Sturdy, Fine, Masterwork, Legendary
    }

    public enum Slot
    {
        Any, Army, Weapon, Armour, Helmet, Ring
    }

    const string CHEST_TAG = "ChestContainer";
    const string DEPLOYED_TAG = "DeployedArmySlot";
    const string STAT_TAG = "StatSlot";

    public int stacks = 1;
    public UILabel stacksLabel;
    public int itemLevel = 1;
    public Quality quality = Quality.Sturdy;
    public Slot slot = Slot.Any; //the kind of slot this icon goes in
    public List<CharStats> baseStats = new List<CharStats>(); //given to the player while in a stat slot
    public int usableLevelRangeLow = 1; //item levels this icon drops at
    public int usableLevelRangeHigh = 10;
    public int priceOfOne = 1;
    public GameObject ArmyPrefab; //army icons only - what gets raised when deployed
    [System.NonSerialized]
    public GameObject ArmyInstance = null; //the deployed army
    public CombatStats PlayerStats;
    public UILabel CharacterSheet;
    public Inventory inventory;
    public bool autoInit = false; //Start calls Init
    [System.NonSerialized]
    public bool ignoreShift = false; //set while the exchange itself moves the icon
    [System.NonSerialized]
    public string currentParentName = string.Empty;
    Transform currentParent; //the slot the icon sits in

    public void Start()
    {
        if (!inventory)
        {
            inventory = Inventory.Inv;
        }
        // An icon that starts inside a slot belongs to it.
        if (transform.parent)
        {
            ContainerSlot container = transform.parent.GetComponent<ContainerSlot>();
            if (container)
            {
                container.draggable = this;
                SetCurrentParent(transform.parent);
            }
        }
        if (autoInit)
        {
            Init();
        }
    }

    /// <summary>
    /// Safe to call more than once: it only tidies the name and shows the stacks.
    /// </summary>
    public void Init()
    {
        // Names are compared with the prefab names (chest lists, deployed army slots).
        gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
        ChangeStacks(stacks);
    }

    public void ChangeStacks(int newStacks)
    {
        stacks = newStacks;
        if (stacksLabel)
        {
            stacksLabel.text = stacks.ToString();
        }
    }

    public void SetCurrentParent(Transform t)
    {
        currentParent = t;
        currentParentName = t.name;
    }

    //icons in chests and shops are shown at half scale
    public void setScalePos(Transform t, ContainerSlot container)
    {
        t.localPosition = Vector3.zero;
        if (container.gameObject.tag == CHEST_TAG)
        {
            t.localScale = Vector3.one * 0.5f;
        }
        else
        {
            t.localScale = Vector3.one;
        }
    }

    public bool IsInChestOrShop()
    {
        return currentParent && currentParent.gameObject.tag == CHEST_TAG;
    }

    /// <summary>
    /// Puts a new icon into an empty slot, with what arriving there does (an army raised, stats).
    /// </summary>
    public void PlaceNewItemInSlot(GameObject item, GameObject slotObject)
    {
        Draggable drag = item.GetComponent<Draggable>();
        ContainerSlot container = slotObject.GetComponent<ContainerSlot>();
        item.transform.parent = slotObject.transform;
        drag.MoveTo(null, container);
    }

    /// <summary>
    /// Takes the icon out of its slot; true destroys it as well.
    /// </summary>
    public void RemoveIcon(bool destroy)
    {
        ContainerSlot container = currentParent ? currentParent.GetComponent<ContainerSlot>() : null;
        if (container && container.draggable == this)
        {
            container.draggable = null;
        }
        if (destroy)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// How many more units of this army the player's leadership can lead: an army's baseLeadership
    /// is the cost of one unit, as in Inventory.CreateRandomItem.
    /// </summary>
    public int GetMaxUnitsFromLeadership()
    {
        CombatStats armyStats = null;
        if (ArmyPrefab)
        {
            armyStats = ArmyPrefab.GetComponent<CombatStats>();
        }
        if (!armyStats || armyStats.baseLeadership <= 0)
        {
            Debug.Log(gameObject.name + " has no army prefab with a leadership cost");
            return 0;
        }
        int maxUnits = (int)(Inv().GetPlayerLeadership() / armyStats.baseLeadership);
        // The units join an army of this kind already in the party, so it leaves room for fewer.
        GameObject deployed = Party.party.checkIfArmyExists(ArmyPrefab);
        if (deployed)
        {
            maxUnits -= deployed.GetComponent<CombatStats>().units;
        }
        if (maxUnits < 0)
        {
            maxUnits = 0;
        }
        return maxUnits;
    }

    /// <summary>
    /// The drop rules. The icon is already under the slot it was dropped on.
    /// </summary>
    public void OnDragEnd()
    {
        ContainerSlot dest = transform.parent ? transform.parent.GetComponent<ContainerSlot>() : null;
        ContainerSlot from = currentParent ? currentParent.GetComponent<ContainerSlot>() : null;

        // Not a slot, the same slot, a slot of the wrong kind or a full one: back it goes.
        if (dest == null || dest == from || (dest.slot != Slot.Any && dest.slot != slot)
            || (dest.draggable && dest.draggable != this))
        {
            SendBack();
            return;
        }

        bool fromChest = IsInChestOrShop();
        bool toChest = dest.gameObject.tag == CHEST_TAG;

        if (slot == Slot.Army && IsTagged(from, DEPLOYED_TAG) != IsTagged(dest, DEPLOYED_TAG)
            && Inv().GetInCombat())
        {
            Inv().setHelpBox("Cannot change armies while in combat!", false);
            SendBack();
            return;
        }

        if (!ignoreShift)
        {
            // Out of a chest or shop: the exchange window picks how many to take or buy and moves
            // them itself. It sells only armies; a shop sells other items whole, at their price.
            if (fromChest && !toChest && (slot == Slot.Army || from.vendorType != InsideChest.VendorType.Shop))
            {
                SendBack();
                Inv().OpenExchange(from.gameObject, dest.gameObject);
                return;
            }
            if (fromChest && !toChest)
            {
                int cost = priceOfOne * stacks;
                if (cost > Inv().Gold)
                {
                    Inv().setHelpBox("Not enough gold!", false);
                    SendBack();
                    return;
                }
                Inv().BuyIt(cost);
            }
            // Shift splits a stack between the player's own slots.
            if (!fromChest && !toChest && ShiftHeld() && stacks > 1 && from
                && !IsTagged(from, DEPLOYED_TAG) && !IsTagged(dest, DEPLOYED_TAG))
            {
                SendBack();
                Inv().OpenExchange(from.gameObject, dest.gameObject);
                return;
            }
        }

        if (slot == Slot.Army && IsTagged(dest, DEPLOYED_TAG) && !IsTagged(from, DEPLOYED_TAG))
        {
            int maxUnits = GetMaxUnitsFromLeadership();
            if (stacks > maxUnits)
            {
                Inv().setHelpBox("Not enough leadership! You can lead " + maxUnits + " of these.", false);
                SendBack();
                return;
            }
        }

        bool sold = !fromChest && toChest && dest.vendorType == InsideChest.VendorType.Shop;
        MoveTo(from, dest);
        if (sold)
        {
            int price = priceOfOne * stacks;
            Inv().SellIt(price);
            Inv().setHelpBox("Sold for " + price + " gold", true);
        }
    }

    public void OnTooltip(bool show)
    {
        if (!show)
        {
            UITooltip.ShowText(null);
            return;
        }
        string text = gameObject.name + "\n";
        if (slot == Slot.Army)
        {
            text += "Units " + stacks + "\n";
        }
        else
        {
            text += quality + ", level " + itemLevel + "\n";
        }
        for (int i = 0; i < baseStats.Count; i++)
        {
            text += "+" + baseStats[i].amount + " " + baseStats[i].id.ToString().Replace("_", " ") + "\n";
        }
        if (IsInChestOrShop() && currentParent.GetComponent<ContainerSlot>().vendorType == InsideChest.VendorType.Shop)
        {
            text += "Price " + priceOfOne + " each";
        }
        UITooltip.ShowText(text.TrimEnd('\n'));
    }

    //moves the icon into dest and does what leaving from and arriving in dest do
    void MoveTo(ContainerSlot from, ContainerSlot dest)
    {
        if (from && from.draggable == this)
        {
            from.draggable = null;
        }
        dest.draggable = this;
        SetCurrentParent(dest.transform);
        setScalePos(transform, dest);

        bool wasDeployed = IsTagged(from, DEPLOYED_TAG);
        bool isDeployed = IsTagged(dest, DEPLOYED_TAG);
        if (wasDeployed && !isDeployed && ArmyInstance)
        {
            // The units stay on the icon; the army itself leaves the world, and the selection.
            SelectionManager selection = Party.party.GetComponent<SelectionManager>();
            ThirdPersonControllercs armyTpc = ArmyInstance.GetComponent<ThirdPersonControllercs>();
            if (selection.Hastpc(armyTpc))
            {
                selection.Remove(armyTpc);
            }
            Inv().RemoveArmy(ArmyInstance);
            Destroy(ArmyInstance);
            ArmyInstance = null;
        }
        else if (isDeployed && !wasDeployed && slot == Slot.Army && ArmyPrefab)
        {
            // An army already in the party only gains these units (Party.CreatePartyMember) and
            // its own icon shows them, so this icon goes.
            bool joining = Party.party.checkIfArmyExists(ArmyPrefab);
            GameObject army = Inv().CreateArmy(ArmyPrefab, stacks, gameObject);
            if (joining)
            {
                RemoveIcon(true);
            }
            else
            {
                ArmyInstance = army;
            }
        }

        if (IsTagged(from, STAT_TAG) || IsTagged(dest, STAT_TAG))
        {
            Inv().ReCalcStats();
        }
    }

    void SendBack()
    {
        if (!currentParent)
        {
            return;
        }
        transform.parent = currentParent;
        ContainerSlot home = currentParent.GetComponent<ContainerSlot>();
        if (home)
        {
            home.draggable = this;
            setScalePos(transform, home);
        }
    }

    Inventory Inv()
    {
        if (!inventory)
        {
            inventory = Inventory.Inv;
        }
        return inventory;
    }

    static bool IsTagged(ContainerSlot container, string tag)
    {
        return container && container.gameObject.tag == tag;
    }

    static bool ShiftHeld()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }
}
