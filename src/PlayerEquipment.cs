/*
 * Keeps the player's equipped gear in eight tagged slots built in Awake, and fills those slots on
 * the server from held inventory items. Equipping and unequipping both end in
 * Apply_EquipmentChange. It picks the weapon in use for combat, sheathes when there is none,
 * reapplies stats, rebuilds the model's gear display when one exists, and flags the inventory for
 * relisting.
 */
using Mirror;
using UnityEngine;

public class PlayerEquipment : NetworkBehaviour
{
    private PlayerInventory _pInventory;
    private PlayerCombat _pCombat;
    private PlayerStats _pStats;
    private PlayerVisual _pVisual;

    [Header("Equip Slots")]
    public EquipData[] _equips;

    private void Awake()
    {
        _pInventory = GetComponent<PlayerInventory>();
        _pCombat = GetComponent<PlayerCombat>();
        _pStats = GetComponent<PlayerStats>();
        _pVisual = GetComponent<PlayerVisual>();

        string[] _equipTags = { "Helm", "Chest", "Leggings", "Cape", "Ring", "Shield", "Weapon", "AltWeapon" };
        _equips = new EquipData[_equipTags.Length];
        for (int i = 0; i < _equipTags.Length; i++)
        {
            _equips[i] = new EquipData { _equipTag = _equipTags[i] };
        }
    }

    /// <summary>
    /// Returns null for an unknown tag; every tag that Get_EquipTag produces is one of the eight
    /// built in Awake.
    /// </summary>
    private EquipData Get_EquipData(string _equipTag) => System.Array.Find(_equips, _e => _e._equipTag == _equipTag);

    /// <summary>
    /// The slot follows the asset type: a weapon goes to AltWeapon when its item is flagged alt,
    /// and any other equipment type falls to Shield.
    /// </summary>
    private static string Get_EquipTag(ScriptableEquipment _equip, ItemData _item) => _equip switch
    {
        ScriptableWeapon => _item._isAltWeapon ? "AltWeapon" : "Weapon",
        ScriptableHelm => "Helm",
        ScriptableChestpiece => "Chest",
        ScriptableLeggings => "Leggings",
        ScriptableCape => "Cape",
        ScriptableRing => "Ring",
        _ => "Shield"
    };

    #region Commands
    [Command]
    public void Cmd_EquipItem(int _heldIndex)
    {
        ItemData _item = _pInventory._heldItems[_heldIndex];
        if (!(_pInventory._scriptableItems[_heldIndex] is ScriptableEquipment _equip)) return;

        // weapons go into the slot of the weapon in use.
        if (_equip is ScriptableWeapon) _item._isAltWeapon = _pCombat._isUsingAltWeapon;

        Server_EquipItem(_item, _equip);
    }

    [Command]
    public void Cmd_UnEquipItem(int _heldIndex) => Server_UnEquipItem(_heldIndex);
    #endregion

    [Server]
    public void Server_UnEquipItem(int _heldIndex)
    {
        ItemData _item = _pInventory._heldItems[_heldIndex];

        for (int i = 0; i < _equips.Length; i++)
        {
            // Slots match the item by reference, and every slot holding it is cleared; armor is
            // also taken off the model's display.
            if (_equips[i]._heldItem != _item) continue;

            if (_pVisual._raceModelED && _equips[i]._scriptableEquip is ScriptableArmor _armor)
            {
                _pVisual._raceModelED.Remove_ArmorDisplay(_armor);
            }

            _equips[i]._heldItem = null;
            _equips[i]._scriptableEquip = null;
        }

        _item._isEquipped = false;
        Apply_EquipmentChange();
    }

    [Server]
    public void Server_EquipItem(ItemData _item, ScriptableEquipment _equip)
    {
        EquipData _slot = Get_EquipData(Get_EquipTag(_equip, _item));

        // A displaced item only loses its equipped flag and stays held in the inventory.
        if (_slot._heldItem != null) _slot._heldItem._isEquipped = false;

        _slot._heldItem = _item;
        _slot._scriptableEquip = _equip;
        _item._isEquipped = true;

        Apply_EquipmentChange();
    }

    private void Apply_CombatWeapons()
    {
        _pCombat._foundWeaponEquip = Get_EquipData("Weapon");
        _pCombat._foundAltWeaponEquip = Get_EquipData("AltWeapon");

        // The weapon in use is the slot that matches the alt-weapon toggle; an empty slot gives no
        // weapon and no weapon type.
        EquipData _weaponInUse = _pCombat._isUsingAltWeapon ? _pCombat._foundAltWeaponEquip : _pCombat._foundWeaponEquip;
        _pCombat._equippedWeapon = _weaponInUse._scriptableEquip as ScriptableWeapon;
        _pCombat._currentScriptableWeaponType = _pCombat._equippedWeapon ? _pCombat._equippedWeapon.weaponType : null;
    }

    public void Apply_EquipmentChange()
    {
        Apply_CombatWeapons();
        // With no weapon in use, the player is forced to Sheathed.
        if (!_pCombat._equippedWeapon) _pCombat.Network_currentSheathCondition = WeaponSheathCondition.Sheathed;

        _pStats.Apply_StatStruct();

        if (_pVisual._raceModelED)
        {
            _pVisual._raceModelED.Remove_WeaponDisplay();
            _pVisual.Apply_NetworkedCharacterDisplay();
        }

        _pInventory.Refresh_ItemList();
    }
}
