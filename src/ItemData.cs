/// <summary>
/// Serializable item record: name, stats, quantity and its cap (both default 1), equip flags and
/// slot.
/// </summary>
[System.Serializable]
public class ItemData
{
    public string _itemName;
    public StatStruct _statStruct;
    public int _quantity = 1;
    public int _maxQuantity = 1;
    public bool _isEquipped = false;
    public bool _isAltWeapon = false;
    public int _slotNumber = 0;
}
