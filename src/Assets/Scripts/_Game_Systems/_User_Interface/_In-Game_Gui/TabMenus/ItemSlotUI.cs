using UnityEngine;

public class ItemSlotUI : MonoBehaviour
{
    // Filled state per ItemMenuCell.InventoryTab.
    public bool[] _filledSlotTab = new bool[3];
}
