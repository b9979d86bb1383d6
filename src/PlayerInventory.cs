/*
 * Keeps a player's currency and held items as two parallel lists, item data and the matching item
 * asset at the same index; every addition and removal keeps them in step. The server fills the
 * lists from a saved profile and through commands that take a picked-up item, use one, drop one,
 * or drop currency. Each of these paths, except the currency drop, ends by flagging a refresh. On
 * the owning client, LateUpdate then rebuilds the tab menu's item and equip lists, saves the
 * profile, and relinks the quick slots to the rebuilt entries.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class PlayerInventory : NetworkBehaviour
{
    private Player _player;
    private PlayerEquipment _pEquipment;
    private PlayerStats _pStats;
    private StatusEntity _statusEntity;

    [Header("Currency")]
    public int _currentCurrency = 0;

    [Header("Held Items")]
    public List<ItemData> _heldItems = new List<ItemData>();
    public List<ScriptableItem> _scriptableItems = new List<ScriptableItem>();

    [Header("Inventory Slots")]
    public MaxInventorySlotStruct _maxInventoryStruct = new MaxInventorySlotStruct { _maxEquipmentSlots = 24, _maxConsumableItemSlots = 24, _maxTradeItemSlots = 24 };
    /// <summary>
    /// The counts are recomputed by scanning the asset list on every read; an item that is neither
    /// equipment nor consumable counts as a trade item.
    /// </summary>
    public int _usedEquipmentSlots => _scriptableItems.FindAll(_item => _item._isEquipmentItem).Count;
    public int _usedConsumableItemSlots => _scriptableItems.FindAll(_item => _item._isConsumableItem).Count;
    public int _usedTradeItemSlots => _scriptableItems.FindAll(_item => !_item._isEquipmentItem && !_item._isConsumableItem).Count;

    [SerializeField] private float _dropDistance = 2f;

    // items the server gave this player at a pickup, not yet taken by its Cmd_GetItem (server).
    public readonly List<ItemStruct> _pickedUpItems = new List<ItemStruct>();

    // local item list refresh (waits for the tab menu to have found the player).
    private bool _refreshItemList = true;
    private int _localPlayerFrames = 0;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _pStats = GetComponent<PlayerStats>();
        _statusEntity = GetComponent<StatusEntity>();
    }

    private void LateUpdate()
    {
        // The counter advances only while the local player and the tab menu exist, so the quick
        // slot load runs on the first pass, when the counter reads 2; because it keeps counting
        // afterwards, it never equals 2 again.
        if (!isLocalPlayer || !TabMenu._current || ++_localPlayerFrames < 2 || !_refreshItemList) return;

        _refreshItemList = false;
        // the entering character's quick slots come from its own file, before its items are listed and saved.
        if (_localPlayerFrames == 2) QuickItemActionBarGUI._current.Load_SavedQuickSlotItems();
        TabMenu._current._itemCell.Clear_ListData();
        TabMenu._current.Create_AllItemListDataEntries();
        Create_EquipCellEntries();

        // the owner saves after each change (not while loading in), so that its character file (read by the paper doll) holds the items worn.
        _player.Target_SaveProfile();

        // quick slots holding gear follow their item into the rebuilt entries; a slot restored by name takes the held gear of that name.
        foreach (QuickItemSlot _slot in QuickItemActionBarGUI._current._quickItemSlots)
        {
            // A linked slot moves to the new entry holding the same ItemData object, or to null if
            // none does; an unlinked slot takes the first equipment entry whose item name matches
            // its saved name.
            if (_slot._originParentIDLE)
                _slot._originParentIDLE = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries.Find(_e => ((ItemListDataEntry)_e)._itemData == _slot._originParentIDLE._itemData);
            else
                _slot._originParentIDLE = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries.Find(_e => ((ItemListDataEntry)_e)._scriptableItem._isEquipmentItem && ((ItemListDataEntry)_e)._itemData._itemName == _slot._setItemName);
        }
    }

    // the equip cell lists the gear entries that it filters by type.
    private void Create_EquipCellEntries()
    {
        // Inactive children are searched too, so a hidden equip cell is still filled; without an
        // equip cell, the step is skipped.
        EquipMenuCell _equipCell = TabMenu._current.GetComponentInChildren<EquipMenuCell>(true);
        if (!_equipCell) return;

        _equipCell.Clear_ListData();
        for (int i = 0; i < _heldItems.Count; i++)
        {
            if (!_scriptableItems[i]._isEquipmentItem) continue;

            ItemListDataEntry _entry = Instantiate(_equipCell._listDataObject_prefab, _equipCell._cell_ScrollViewContent).GetComponent<ItemListDataEntry>();
            _entry._itemData = _heldItems[i];
            _entry._scriptableItem = _scriptableItems[i];
            _entry.Apply_ItemDataInfo();
            _equipCell._listDataEntries.Add(_entry);
        }
        _equipCell.Refresh_EquipCells();
    }

    public void Refresh_ItemList() => _refreshItemList = true;

    #region Server
    [Server]
    public void Server_ApplyInventoryProfile(ItemData[] _items, int _currency)
    {
        // The profile replaces all held items, and names with no matching asset are skipped, which
        // keeps the two lists aligned.
        _currentCurrency = _currency;
        _heldItems.Clear();
        _scriptableItems.Clear();

        for (int i = 0; i < _items.Length; i++)
        {
            ScriptableItem _scriptItem = GameManager._current.LocateItem(_items[i]._itemName);
            if (!_scriptItem) continue;

            _heldItems.Add(_items[i]);
            _scriptableItems.Add(_scriptItem);
        }

        // Equipping runs after both lists are complete, restoring each equipped flag from the
        // profile into its slot.
        for (int i = 0; i < _heldItems.Count; i++)
        {
            if (_heldItems[i]._isEquipped && _scriptableItems[i] is ScriptableEquipment _equip)
            {
                _pEquipment.Server_EquipItem(_heldItems[i], _equip);
            }
        }

        Refresh_ItemList();
    }

    public void AddCurrency(int _value) => _currentCurrency += _value;

    private void Remove_HeldItem(int _id)
    {
        _heldItems.RemoveAt(_id);
        _scriptableItems.RemoveAt(_id);
    }

    private Vector3 Get_DropPosition() => transform.position + transform.forward * _dropDistance;
    #endregion

    #region Commands
    [Command]
    public void Cmd_GetItem(ItemStruct _itemStruct, int _slotNumber, bool _equipItem)
    {
        // only an item that this player picked up on the server.
        if (!_pickedUpItems.Remove(_itemStruct)) return;

        ScriptableItem _scriptItem = GameManager._current.LocateItem(_itemStruct._itemName);
        if (!_scriptItem) return;

        // The quantity is at least 1, so a zero or negative quantity still gives one item.
        int _quantity = Mathf.Max(1, _itemStruct._quantity);
        int _maxStack = _scriptItem._maxStackAmount;

        // stack onto held items of the same name first.
        for (int i = 0; i < _heldItems.Count && _quantity > 0; i++)
        {
            if (_heldItems[i]._itemName != _itemStruct._itemName) continue;

            // Room left on the stack: a max of 10 with 7 held takes 3, while a full stack gives 0
            // or less and is skipped.
            int _added = Mathf.Min(_maxStack - _heldItems[i]._quantity, _quantity);
            if (_added <= 0) continue;

            _heldItems[i]._quantity += _added;
            _quantity -= _added;
        }

        // The remainder becomes new stacks of at most the max: 23 left with a max of 10 makes
        // stacks of 10, 10 and 3, each with the requested slot number.
        while (_quantity > 0)
        {
            ItemData _newItem = new ItemData
            {
                _itemName = _itemStruct._itemName,
                _statStruct = _itemStruct._statStruct,
                _quantity = Mathf.Min(_quantity, _maxStack),
                _maxQuantity = _maxStack,
                _slotNumber = _slotNumber
            };
            _quantity -= _newItem._quantity;

            _heldItems.Add(_newItem);
            _scriptableItems.Add(_scriptItem);

            // Only newly created stacks are equipped; units merged into existing stacks are not.
            if (_equipItem && _scriptItem is ScriptableEquipment _equip)
            {
                _pEquipment.Server_EquipItem(_newItem, _equip);
            }
        }

        Refresh_ItemList();
    }

    [Command]
    public void Cmd_UseItem(int _id)
    {
        ItemData _item = _heldItems[_id];

        // Edibles restore health and mana capped at the stat maxima: 80 + 30 with a max of 100
        // gives 100. Every used item loses one unit, whatever its type.
        if (_scriptableItems[_id] is ScriptableConsumableEdible _edible)
        {
            _statusEntity._currentHealth = Mathf.Min(_statusEntity._currentHealth + _edible._healthRecovery, _pStats._statStruct._maxHealth);
            _statusEntity._currentMana = Mathf.Min(_statusEntity._currentMana + _edible._manaRecovery, _pStats._statStruct._maxMana);
        }

        _item._quantity--;
        // At zero, the entry leaves both lists, and every later index shifts down by one.
        if (_item._quantity <= 0)
        {
            Remove_HeldItem(_id);
        }

        Refresh_ItemList();
    }

    [Command]
    public void Cmd_DropItem(int _id, int _quantity)
    {
        ItemData _item = _heldItems[_id];

        // The drop is clamped to the held amount, and a zero or negative request does nothing.
        _quantity = Mathf.Min(_quantity, _item._quantity);
        if (_quantity <= 0) return;

        // An equipped item is unequipped first, even when only part of its stack is dropped.
        if (_item._isEquipped)
        {
            _pEquipment.Server_UnEquipItem(_id);
        }

        ItemStruct _droppedItem = new ItemStruct
        {
            _itemName = _item._itemName,
            _quantity = _quantity,
            _maxQuantity = _item._maxQuantity,
            _statStruct = _item._statStruct
        };

        _item._quantity -= _quantity;
        if (_item._quantity <= 0)
        {
            Remove_HeldItem(_id);
        }

        // The pickup is untagged, carries no currency, and lands _dropDistance ahead of the
        // player, 2 units by default.
        ItemObject.Server_DropItemObject(_droppedItem, 0, Get_DropPosition(), gameObject.scene, null);
        Refresh_ItemList();
    }

    [Command]
    public void Cmd_DropCurrency(int _amount)
    {
        // The amount is clamped to the held currency and drops as a pickup with an empty item
        // struct that carries only the amount.
        _amount = Mathf.Min(_amount, _currentCurrency);
        if (_amount <= 0) return;

        _currentCurrency -= _amount;
        ItemObject.Server_DropItemObject(new ItemStruct(), _amount, Get_DropPosition(), gameObject.scene, null);
    }
    #endregion
}
