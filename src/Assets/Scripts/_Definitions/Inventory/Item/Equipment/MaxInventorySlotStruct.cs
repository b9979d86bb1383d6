/// <summary>
/// Serializable limits on equipment, consumable and trade item slot counts.
/// </summary>
[System.Serializable]
public struct MaxInventorySlotStruct
{
    public int _maxEquipmentSlots;
    public int _maxConsumableItemSlots;
    public int _maxTradeItemSlots;
}
