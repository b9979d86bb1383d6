/*
 * Shows or hides the entries of an equipment list according to a chosen slot filter, marks which
 * weapon display is active, and fills the equip slot icons from the player's equipped items. Each
 * Handle_CellUpdate fetches the main player's inventory, equipment and stats components. It then
 * filters every list entry and enables exactly one of the two weapon slot displays.
 * Refresh_EquipCells clears all slot icons and matches each equipped held item to an equipment
 * record, then to slots by tag. It reads _pEquipment, which in this class is assigned only during
 * a cell update, so an update must run first.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class EquipMenuCell_EquipSlot
{
    /// <summary>
    /// Index into the player's held item list of the item shown in this slot, written by
    /// Assign_HeldItemToEquipSlot.
    /// </summary>
    public int _equipSlot_ID;
    /// <summary>
    /// Matched by string equality against each equipment record's _equipTag to decide which slot
    /// shows an equipped item.
    /// </summary>
    public string _equipSlot_tag = string.Empty;

    [Space]
    public Image _equipSlot_Icon = null;
    public Button _equipSlot_Button = null;
}

public class EquipMenuCell : TabMenuCell
{
    /*-------------------------------------------------------*/
    #region Equip Menu Cell Variables

    PlayerInventory _pInventory;
    PlayerEquipment _pEquipment;
    PlayerStats _pStats;

    int _reservedEquipID = 0;

    /// <summary>
    /// Values follow declaration order because Set_EquipListFilter casts a plain int: 0 is All, 3
    /// is Helm and 7 is Ring.
    /// </summary>
    enum EquipListFilter : byte
    {
        All,
        Weapon,
        Shield,
        Helm,
        Chest,
        Legs,
        Cape,
        Ring,
    }

    [Header("Weapon Slot Display")]
    [SerializeField] MenuElement _weaponSlotDisplay = null;
    [SerializeField] MenuElement _altWeaponSlotDisplay = null;

    [Header("Equip Cell")]
    [SerializeField] EquipMenuCell_EquipSlot[] _equipSlots;

    [Header("Equip Menu Filters")]
    [SerializeField] Button[] _equipFilterButtons;
    /// <summary>
    /// Stored filter only; entry visibility changes on the next Handle_CellUpdate.
    /// </summary>
    [SerializeField] EquipListFilter _currentEquipListFilter = EquipListFilter.All;

    #endregion
    /*-------------------------------------------------------*/

    public override void Handle_CellUpdate()
    {
        Handle_EquipCellData();
    }

    void Handle_EquipCellData()
    {
        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
        _pEquipment = _mainPlayer.GetComponent<PlayerEquipment>();
        _pStats = _mainPlayer.GetComponent<PlayerStats>();

        // Filtering runs before the weapon display toggle, and both use the components fetched
        // just above.
        Handle_ContentListFiltering();
        Handle_WeaponSlotDisplay();
    }

    void Handle_WeaponSlotDisplay()
    {
        if (!_mainPlayer)
        {
            return;
        }

        PlayerCombat _pCombat = _mainPlayer.GetComponent<PlayerCombat>();

        // The two displays are always set to opposite states, so exactly one weapon slot shows at
        // a time.
        _weaponSlotDisplay.isEnabled = !_pCombat._isUsingAltWeapon;
        _altWeaponSlotDisplay.isEnabled = _pCombat._isUsingAltWeapon;
    }

    public void Set_EquipListFilter(int _index)
    {
        // No range check: an index above 7 matches no case in Filter_ContentListData, so entries
        // keep whatever active state they had.
        _currentEquipListFilter = (EquipListFilter) _index;
    }

    void Handle_ContentListFiltering()
    {
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            Filter_ContentListData(_listDataEntries[i]);
        }
    }

    void Filter_ContentListData(ListDataEntry _listData)
    {
        // Hard cast, so every list entry must be an ItemListDataEntry or this throws
        // InvalidCastException.
        ItemListDataEntry iEntry = (ItemListDataEntry) _listData;

        switch (_currentEquipListFilter)
        {
            case EquipListFilter.All:
                _listData.gameObject.SetActive(true);
            break;

            // The checks run in sequence and the last matching one wins. A weapon is shown, while
            // armor and shields are hidden. An item of any other type keeps its previous active
            // state. GetType equality is exact, so subclasses of ScriptableWeapon do not match.
            case EquipListFilter.Weapon:
                if (iEntry._scriptableItem._isArmor)
                {
                    _listData.gameObject.SetActive(false);
                }
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableShield))
                {
                    _listData.gameObject.SetActive(false);
                }

                if (iEntry._scriptableItem.GetType() == typeof(ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(true);
                }
            break;

            case EquipListFilter.Shield:
                if (iEntry._scriptableItem._isArmor)
                {
                    _listData.gameObject.SetActive(false);
                }
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(false);
                }

                if (iEntry._scriptableItem.GetType() == typeof(ScriptableShield))
                {
                    _listData.gameObject.SetActive(true);
                }
            break;

            // Weapons and shields are hidden, and armor is shown only when its exact type is
            // ScriptableHelm. Non-armor items of other types keep their previous state.
            case EquipListFilter.Helm:
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(false);
                }
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableShield))
                {
                    _listData.gameObject.SetActive(false);
                }

                if (iEntry._scriptableItem._isArmor)
                {
                    // The cast relies on every item flagged _isArmor being a ScriptableArmor.
                    ScriptableArmor sArmor = (ScriptableArmor) iEntry._scriptableItem;
                    if (sArmor.GetType() == typeof(ScriptableHelm))
                    {
                        _listData.gameObject.SetActive(true);
                    }
                    else
                    {
                        _listData.gameObject.SetActive(false);
                    }
                }
            break;

            case EquipListFilter.Chest:
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(false);
                }
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableShield))
                {
                    _listData.gameObject.SetActive(false);
                }

                if (iEntry._scriptableItem._isArmor)
                {
                    ScriptableArmor sArmor = (ScriptableArmor) iEntry._scriptableItem;
                    if (sArmor.GetType() == typeof(ScriptableChestpiece))
                    {
                        _listData.gameObject.SetActive(true);
                    }
                    else
                    {
                        _listData.gameObject.SetActive(false);
                    }
                }
            break;

            case EquipListFilter.Legs:
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(false);
                }
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableShield))
                {
                    _listData.gameObject.SetActive(false);
                }

                if (iEntry._scriptableItem._isArmor)
                {
                    ScriptableArmor sArmor = (ScriptableArmor) iEntry._scriptableItem;
                    if (sArmor.GetType() == typeof(ScriptableLeggings))
                    {
                        _listData.gameObject.SetActive(true);
                    }
                    else
                    {
                        _listData.gameObject.SetActive(false);
                    }
                }
            break;

            case EquipListFilter.Cape:
                // Unlike the other cases, this single test hides every non-cape entry, whatever
                // its type.
                _listData.gameObject.SetActive(iEntry._scriptableItem.GetType() == typeof(ScriptableCape));
            break;

            // Rings are handled as an armor subtype, so a ring must have _isArmor set to ever be
            // shown here.
            case EquipListFilter.Ring:
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(false);
                }
                if (iEntry._scriptableItem.GetType() == typeof(ScriptableShield))
                {
                    _listData.gameObject.SetActive(false);
                }

                if (iEntry._scriptableItem._isArmor)
                {
                    ScriptableArmor sArmor = (ScriptableArmor) iEntry._scriptableItem;
                    if (sArmor.GetType() == typeof(ScriptableRing))
                    {
                        _listData.gameObject.SetActive(true);
                    }
                    else
                    {
                        _listData.gameObject.SetActive(false);
                    }
                }
            break;
        }
    }

    /// <summary>
    /// Updates the slot icons without touching list filtering. _pInventory is refetched here, but
    /// _pEquipment comes from the last cell update.
    /// </summary>
    public void Refresh_EquipCells()
    {
        if (!_mainPlayer)
        {
            return;
        }

        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();

        foreach (EquipMenuCell_EquipSlot e in _equipSlots)
        {
            if (e != null)
            {
                // All icons are hidden first, so a slot whose item is no longer equipped ends up
                // blank after the refresh.
                e._equipSlot_Icon.enabled = false;
            }
        }

        Assign_HeldItemToEquipSlot();
    }

    /// <summary>
    /// For each held item flagged as equipped, the method finds the equipment records whose
    /// _heldItem equals it. It then gives every slot with a matching tag that item's index and
    /// icon. Several slots sharing a tag all receive it. A record with no icon sets the ID but
    /// leaves the slot icon hidden.
    /// </summary>
    void Assign_HeldItemToEquipSlot()
    {
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            if (_pInventory._heldItems[i]._isEquipped)
            {
                foreach (EquipData e in _pEquipment._equips)
                {
                    if (e._heldItem == _pInventory._heldItems[i])
                    {
                        for (int j = 0; j < _equipSlots.Length; j++)
                        {
                            if (e._equipTag == _equipSlots[j]._equipSlot_tag)
                            {
                                // i is the held item's position in _pInventory._heldItems, not an
                                // index into _equips.
                                _equipSlots[j]._equipSlot_ID = i;

                                if (e._scriptableEquip._itemIcon)
                                {
                                    _equipSlots[j]._equipSlot_Icon.enabled = true;
                                    _equipSlots[j]._equipSlot_Icon.sprite = e._scriptableEquip._itemIcon;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
