/*
 * A single quick item slot that holds an item by name and, every frame, recounts how much of that
 * item the local player has, then sets its icon, count text and gray-out color. Stackable items
 * are counted by summing the matching inventory stacks. Equipment is tracked through the tab menu
 * entry it came from, and the slot empties itself once that entry is gone. Left click or a
 * QuickItemActionBarGUI hotkey uses the item; right click clears the slot and saves the profile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class QuickItemSlot : MonoBehaviour, IPointerDownHandler
{
    PlayerInventory _pInventory;
    [Header("Quick Item Slot")]
    public Text _quantityCounter = null;
    public Image _itemIcon = null;
    /// <summary>
    /// An empty string marks an empty slot; QuickItemActionBarGUI fills it from the saved profile.
    /// </summary>
    public string _setItemName = string.Empty;
    public int _quantityFound = 0;
    ScriptableItem _setScriptItem = null;
    /// <summary>
    /// The tab menu entry an equipment item was assigned from; its presence in that list is what
    /// counts as holding the item.
    /// </summary>
    public ItemListDataEntry _originParentIDLE = null;
    void Update()
    {
        if (!Player._mainPlayer)
            return;

        // The inventory is looked up again every frame rather than cached.
        _pInventory = Player._mainPlayer.GetComponent<PlayerInventory>();

        Iterate_ItemHandleInfo();
    }

    void Iterate_ItemHandleInfo()
    {
        // An empty slot hides the icon and count and drops the item and origin references.
        if (_setItemName == string.Empty)
        {
            _quantityCounter.text = string.Empty;
            _setScriptItem = null;

            _itemIcon.enabled = false;
            _quantityCounter.enabled = false;
            _quantityCounter.enabled = false;
            _originParentIDLE = null;
            return;
        }

        // Locate .scriptableItem
        _setScriptItem = GameManager._current.LocateItem(_setItemName);

        // Iterate and find matching _setItem string

        _quantityFound = 0;

        if (!(_pInventory._heldItems.Count > 0))
        {
            _quantityFound = 0;
        }
        else
        {
            // -1 detection

            #region Equipment -1 Qty Detection
            // Equipment items do not stack.
            // If its just looking for -1 relaying item can directly search within listed items.
            // -- scriptableEquipment is probably not going to be an issue if its ever stacked lmfao
            // -- duplicate detection wont be an issue either!
            if (_setScriptItem._isEquipmentItem)
            {
                // Iterate to find if equipment quickslot is already attached to the origin item
                for (int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++)
                {
                    var _itemListDataEntry = TabMenu._current._itemCell._listDataEntries[i] as ItemListDataEntry;
                    if (_itemListDataEntry == _originParentIDLE)
                    {
                        // Finding the origin entry anywhere in the list counts as one held item;
                        // if the loop ends without a match, the count stays 0.
                        _quantityFound = 1;
                        break;
                    }
                    else // i iterates beyond possible
                        if (i >= TabMenu._current._itemCell._listDataEntries.Count && _itemListDataEntry != _originParentIDLE)
                    {
                        _quantityFound = 0;
                        break;
                    }
                }
            }
            #endregion
            #region Non-Equipment +1 Qty Detection
            else // All other items are only able to stack. Qty check is necessary therefore.
            {
                // The quantities of every matching stack are added, e.g. stacks of 5 and 3 with
                // this name give 8.
                for (int i = 0; i < _pInventory._heldItems.Count; i++)
                {
                    if (_setItemName == _pInventory._heldItems[i]._itemName)
                        _quantityFound += _pInventory._heldItems[i]._quantity;

                    if (i >= _pInventory._heldItems.Count && _setItemName != _pInventory._heldItems[i]._itemName)
                        _quantityFound = 0;
                }
            }
            #endregion
        }

        // Quantity
        if (_setScriptItem._isEquipmentItem)
        {
            _quantityCounter.enabled = false;
        }
        else
        {
            _quantityCounter.enabled = true;
            _quantityCounter.text = $"{_quantityFound}";
        }

        // Item Icon
        _itemIcon.enabled = true;
        _itemIcon.sprite = _setScriptItem._itemIcon;

        // Gray-out toggler for empty items
        if (_setScriptItem._isConsumableItem)
        {
            ScriptableConsumable _setConsumable = (ScriptableConsumable)_setScriptItem;

            // Consumables flagged _useOnlyInTown are grayed out anywhere but Safe zones, and the
            // return skips the quantity-based color below.
            if (_setConsumable._useOnlyInTown && Player._mainPlayer._playerZoneType != ZoneType.Safe)
            {
                _itemIcon.color = Color.grey;
                return;
            }
        }

        // With nothing held the icon is grayed; for equipment the name is also cleared, so the
        // slot shows as empty on the next frame.
        if (!(_quantityFound > 0))
        {
            if (_setScriptItem._isEquipmentItem)
            {
                _setItemName = string.Empty;
            }
            // Run gray-out checker on non-equipment classes
            _itemIcon.color = Color.grey;
        }
        else
        {
            _itemIcon.color = Color.white;
        }
    }

    public void Use_QuickSlotItem()
    {
        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active)
            return;
        if (Player._mainPlayer._bufferingStatus)
            return;

        // Scale drops to half before the checks run, so failed uses change it too.
        transform.localScale = Vector2.one * .5f;

        if (_setItemName == string.Empty) { ErrorPromptTextManager.current.Init_ErrorPrompt("No Item Assigned"); return; }
        if (!(_quantityFound > 0)) { ErrorPromptTextManager.current.Init_ErrorPrompt("Out of Item"); return; }

        // The first tab menu entry whose item name matches is used: consumables go through the use
        // command, and other non-equipment items are dropped one at a time.
        for (int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++)
        {
            var _setEntry = TabMenu._current._itemCell._listDataEntries[i] as ItemListDataEntry;

            if (_setScriptItem._isConsumableItem)
            {
                // Matching Name Detection            
                if (_setItemName == _setEntry._itemData._itemName)
                {
                    ScriptableConsumable _setItem = (ScriptableConsumable)_setScriptItem;
                    TabMenu._current._itemCell.PromptCmd_UseItem(_setItem, _setEntry._dataID);
                    break;
                }
            }

            if (!_setScriptItem._isConsumableItem && !_setScriptItem._isEquipmentItem)
            {
                if (_setItemName == _setEntry._itemData._itemName)
                {
                    TabMenu._current._itemCell.PromptCmd_DropItem(1, _setEntry._dataID);
                    break;
                }
            }
        }

        // Equipment skips the name search and equips the stored origin entry directly by its data
        // ID.
        if (_setScriptItem._isEquipmentItem)
        {
            TabMenu._current._itemCell.PromptCmd_EquipItem(_originParentIDLE._dataID);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Right click clears the slot and saves at once; the next Update then shows it as empty.
        if (eventData.button == PointerEventData.InputButton.Right) // RMB
        {
            _setItemName = string.Empty;
            ProfileDataManager._current.Save_ProfileData();
        }

        if (eventData.button == PointerEventData.InputButton.Left) // LMB
        {
            Use_QuickSlotItem();
        }
    }
}
