/// <summary>
/// Serializable item entry: name, stack quantity and cap, equip flags, slot and stats.
/// </summary>
[System.Serializable]
public struct ItemStruct
{
    public string _itemName;
    public int _quantity;
    public int _maxQuantity;
    public bool _isEquipped;
    public bool _isAltWeapon;
    public int _slotNumber;
    public StatStruct _statStruct;
}
