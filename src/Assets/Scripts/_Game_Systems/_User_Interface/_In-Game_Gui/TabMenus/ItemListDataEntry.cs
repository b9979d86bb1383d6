/*
 * Inventory row for one held item. Apply_ItemDataInfo fills in its label, icon and quantity and
 * picks its tab, and Relocate_DataEntryToEmptySlot parents it into a free item slot for that tab.
 * Pointer events either show the equipment tooltip or send equip, use or drop prompts to the item
 * cell. Those prompts receive _dataID, which is the item's index in the held items.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemListDataEntry : ListDataEntry, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [Header("Item List Data Entry")]
    public ItemData _itemData = null;
    public ScriptableItem _scriptableItem = null;
    public ItemSlotUI _parentItemSlotUI = null;
    public ItemMenuCell.InventoryTab _itemTypeTab = ItemMenuCell.InventoryTab.Gear;
    [SerializeField] Image _itemIcon = null;
    [SerializeField] Text _itemQuantityText = null;

    public void Apply_ItemDataInfo()
    {
        // The index is taken at the time of this call; if the held items are reordered later,
        // _dataID keeps the old position until this method runs again.
        _dataID = Player._mainPlayer.GetComponent<PlayerInventory>()._heldItems.IndexOf(_itemData);

        // Equipment is checked first, so an item flagged as both equipment and consumable goes
        // under Gear; an item with neither flag goes under Trade.
        if (_scriptableItem._isEquipmentItem) _itemTypeTab = ItemMenuCell.InventoryTab.Gear;
        else if (_scriptableItem._isConsumableItem) _itemTypeTab = ItemMenuCell.InventoryTab.Consumable;
        else _itemTypeTab = ItemMenuCell.InventoryTab.Trade;

        _dataNameText.text = _scriptableItem._itemName;
        _itemIcon.sprite = _scriptableItem._itemIcon;
        _itemQuantityText.text = _itemTypeTab == ItemMenuCell.InventoryTab.Gear ? string.Empty : $"{_itemData._quantity}";
    }

    public void Relocate_DataEntryToEmptySlot()
    {
        ItemSlotUI[] _itemSlots = TabMenu._current._itemCell._itemSlots;
        for (int i = 0; i < _itemSlots.Length; i++)
        {
            // The tab's integer value selects this slot's flag for that tab, so one slot can hold
            // one entry per tab; if every slot is filled, the entry stays where it is.
            if (_itemSlots[i]._filledSlotTab[(int)_itemTypeTab])
                continue;

            _parentItemSlotUI = _itemSlots[i];
            _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
            transform.SetParent(_parentItemSlotUI.transform);
            transform.localPosition = Vector3.zero;
            return;
        }
    }

    // what dropping this entry on a quick slot does: the slot takes the item, gear keeps this entry as its origin.
    public void Assign_QuickItemSlot(int _slotIndex)
    {
        QuickItemSlot _slot = QuickItemActionBarGUI._current._quickItemSlots[_slotIndex];
        // The slot stores the item by name and records this entry as its origin, whatever the
        // item's tab.
        _slot._setItemName = _itemData._itemName;
        _slot._originParentIDLE = this;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_scriptableItem._isEquipmentItem)
            return;

        EquipToolTip _equipToolTip = ToolTipManager._current._equipToolTip;
        // This cast relies on equipment-flagged items being ScriptableEquipment, whose constructor
        // sets that flag.
        _equipToolTip._scriptEquip = (ScriptableEquipment)_scriptableItem;
        _equipToolTip._itemData = _itemData;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ToolTipManager._current._equipToolTip.Disable_ToolTip();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        ItemMenuCell _itemCell = TabMenu._current._itemCell;
        switch (_itemTypeTab)
        {
            case ItemMenuCell.InventoryTab.Gear:
                // Gear is equipped, consumables are used and trade items are dropped one at a
                // time, each by _dataID.
                _itemCell.PromptCmd_EquipItem(_dataID);
                break;
            case ItemMenuCell.InventoryTab.Consumable:
                _itemCell.PromptCmd_UseItem((ScriptableConsumable)_scriptableItem, _dataID);
                break;
            case ItemMenuCell.InventoryTab.Trade:
                _itemCell.PromptCmd_DropItem(1, _dataID);
                break;
        }
    }
}
