using UnityEngine;

/// <summary>
/// A slot of the inventory, a chest or a shop. draggable is the icon sitting in it (null when
/// empty), slot is the kind of icon it takes (Any takes every kind) and vendorType tells whether
/// taking from it is free (Chest) or has to be bought (Shop). Player slots stay Chest.
/// </summary>
public class ContainerSlot : MonoBehaviour {

    public Draggable draggable = null; //the icon in this slot
    public InsideChest.VendorType vendorType = InsideChest.VendorType.Chest;
    public Draggable.Slot slot = Draggable.Slot.Any;
}
