/*
 * Runs the inventory and equipment tab of the in-game menu. Each cell update runs
 * Handle_ItemCellData, which fetches the player components again and refreshes the currency text,
 * the tab and weapon highlights, and a rotating preview model dressed from the saved appearance
 * profile and the equipped gear. The drop, use and equip prompt methods check a series of guards
 * and then send a command through PlayerInventory or PlayerEquipment. Each successful send starts
 * Init_CommandBuffer, so repeated clicks inside the buffer window are ignored. Sort_Items packs
 * equipped gear at the high end of the slot array and moves the other entries of the current tab
 * into free slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemMenuCell : TabMenuCell
{
    /// <summary>
    /// These references are reassigned from _mainPlayer on every Handle_ItemCellData call. The
    /// drop, use and equip prompts read _pInventory and _pEquipment from these fields, so they need
    /// at least one cell update to have run first.
    /// </summary>
    private PlayerInventory _pInventory;
    private PlayerEquipment _pEquipment;
    private PlayerDungeoneering _pDungeon;
    private PlayerCombat _pCombat;
    private PlayerVisual _pVisual;

    [Header("Item Cell")]
    /// <summary>
    /// Counter for Currency name display.
    /// </summary>
    [SerializeField] private Text _currencyNameTag = null;

    /// <summary>
    /// Counter for Currency Amount display.
    /// </summary>
    [SerializeField] private Text _currencyDisplayCounter = null;

    [Header("Equip Cell")]
    [SerializeField] private EquipMenuCell_EquipSlot[] _equipSlots;

    /// <summary>
    /// One preview model per race. Handle_ItemCellData hides each model whose _scriptablePlayerRace
    /// differs from the player's and keeps the matching one in _setRaceModel.
    /// </summary>
    [SerializeField] private PlayerRaceModel[] _playerRaceModelDisplays;
    /// <summary>
    /// This field is never cleared between updates, so a match found earlier stays set even if a
    /// later pass finds none.
    /// </summary>
    private PlayerRaceModel _setRaceModel;

    /// <summary>
    /// Prompt that appears when player changes quantity amount for admin dropping.
    /// </summary>
    [SerializeField] private MenuElement _itemCell_quantityDropPromptElement = null;

    /// <summary>
    /// Input Field later passed in as admin dropping quantity value.
    /// </summary>
    [SerializeField] private InputField _itemCell_quantityDropInputField = null;

    /// <summary>
    /// Backdrop "window" to hide all MenuCell prompts when not in use.
    /// </summary>
    public GameObject _itemCellBackdrop = null;

    /// <summary>
    /// Populated gear slots.
    /// </summary>
    public Transform _itemCell_gearContent;

    /// <summary>
    /// Populated consumable slots.
    /// </summary>
    public Transform _itemCell_consumableContent;

    /// <summary>
    /// Populated trade goods slots.
    /// </summary>
    public Transform _itemCell_tradeContent;

    /// <summary>
    /// Only one of these two is shown at a time, following PlayerCombat._isUsingAltWeapon.
    /// </summary>
    [SerializeField] private GameObject _mainWeaponHighlight = null;
    [SerializeField] private GameObject _altWeaponHighlight = null;

    /// <summary>
    /// Inventory Tab Buttons.
    /// </summary>
    [SerializeField] private Button[] _inventoryTabButtons;

    /// <summary>
    /// Background decoraton for Button.
    /// </summary>
    [SerializeField] private GameObject[] _tabButtonHighlights;

    /// <summary>
    /// Mouseover ToolTip.
    /// </summary>
    [SerializeField] private GameObject[] _tabButtonToolTips;

    [Header("Inventory Tabs")]
    public InventoryTab _currentTab = InventoryTab.Gear;

    //Reserved ID for confirmation prompt;
    private int _reservedEquipID = 0;

    /// <summary>
    /// Item Slots currently active;
    /// </summary>
    [HideInInspector] public ItemSlotUI[] _itemSlots;

    //Mid-Level Cell Function
    public override void Handle_CellUpdate() => Handle_ItemCellData();

    /// <summary>
    /// GetComponentsInChildren with true also collects inactive ItemSlotUI objects. Every tab
    /// highlight and tooltip starts hidden and every tab button starts clickable;
    /// Handle_ItemCellData then marks the current tab on each update.
    /// </summary>
    private void Start()
    {
        _itemSlots = _slotContainer.GetComponentsInChildren<ItemSlotUI>(true);

        // The loop is bounded by the highlight count but also indexes _inventoryTabButtons, so the
        // buttons array needs at least as many entries as the highlights array.
        for (int i = 0; i < _tabButtonHighlights.Length; i++)
        {
            _tabButtonHighlights[i].SetActive(false);
            _inventoryTabButtons[i].interactable = true;
        }

        for (int i = 0; i < _tabButtonToolTips.Length; i++)
        {
            _tabButtonToolTips[i].SetActive(false);
        }

        _itemCellBackdrop.SetActive(false);
    }

    [Header("Item Slots")]
    [SerializeField] private Transform _slotContainer = null;

    /// <summary>
    /// The ItemSlot UI Prefab that is currently highlighted by Player Mouse.
    /// Used for moving items in the Player Inventory.
    /// </summary>
    public ItemSlotUI _currentHighlightedItemSlot = null;

    private void Handle_ItemCellData()
    {
        // GetComponent runs on every update rather than once, so the references follow whatever
        // object _mainPlayer currently is.
        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
        _pEquipment = _mainPlayer.GetComponent<PlayerEquipment>();
        _pCombat = _mainPlayer.GetComponent<PlayerCombat>();
        _pDungeon = _mainPlayer.GetComponent<PlayerDungeoneering>();
        _pVisual = _mainPlayer.GetComponent<PlayerVisual>();

        _currencyNameTag.text = GameManager._current._statLogics._currencyName;
        _currencyDisplayCounter.text = string.Format("{0}", _pInventory._currentCurrency);

        // The enum value is used as an array index (Gear 0, Consumable 1, Trade 2), so the
        // highlight and button arrays must be ordered to match the enum. The current tab's button
        // is made non-interactable to mark it as selected.
        _tabButtonHighlights[(int)_currentTab].SetActive(true);
        _inventoryTabButtons[(int)_currentTab].interactable = false;

        _mainWeaponHighlight.SetActive(!_pCombat._isUsingAltWeapon);
        _altWeaponHighlight.SetActive(_pCombat._isUsingAltWeapon);

        //Refresh Only while Changing Between Floors
        if (_mainPlayer._bufferingStatus)
        {
            // While the player is buffering, every update forces the view back to the Gear tab.
            Init_InventoryTab(0);
        }
        
        // With no race model assigned, the whole preview section is skipped, including the
        // rotation below.
        if (_pVisual._playerRaceModel == null)
        {
            return;
        }

        // Non-matching models are switched off, but the matching model is not switched on here; it
        // keeps whatever active state it already has.
        for (int i = 0; i < _playerRaceModelDisplays.Length; i++)
        {
            if (_pVisual._playerRaceModel._scriptablePlayerRace != _playerRaceModelDisplays[i]._scriptablePlayerRace)
            {
                _playerRaceModelDisplays[i].gameObject.SetActive(false);
            }
            else
            {
                _setRaceModel = _playerRaceModelDisplays[i];
            }
        }

        // Unity's bool conversion on the object is false both when it was never found and when it
        // has been destroyed.
        if (!_setRaceModel)
        {
            return;
        }
        Apply_RaceModelDisplayParams();
        // Appearance is reapplied on every update. While the tab menu is closed the angle is reset
        // each update, so reopening always starts at the default pose.
        if (!TabMenu._current._isOpen)
        {
            Reset_RaceModelDisplayRotation();
        }

        if (_isRotatingDisplay)
        {
            // The container turns about its local up axis by _rotationValue degrees per second.
            // For example, 125.75 over a 0.02 s frame turns it by about 2.5 degrees.
            _raceModelDisplayContainer.Rotate(_rotationValue * Time.deltaTime * Vector3.up);
        }
    }

    [Header("Equip Character Display")]
    [SerializeField] private Transform _raceModelDisplayContainer = null;
    private bool _isRotatingDisplay = false;
    private float _rotationValue = 9.75f;

    /// <summary>
    /// The start methods only set the flag and speed. The turning itself happens inside
    /// Handle_ItemCellData, so it advances only while cell updates are running.
    /// </summary>
    public void Start_RaceModelDisplayRotation_Left()
    {
        _isRotatingDisplay = true;
        _rotationValue = 125.75f;
    }
    public void Start_RaceModelDisplayRotation_Right()
    {
        _isRotatingDisplay = true;
        _rotationValue = -125.75f;
    }
    public void Stop_RaceModelDisplayRotation() => _isRotatingDisplay = false;

    /// <summary>
    /// This sets the world rotation to 25 degrees about Y, the same angle used whenever the menu is
    /// closed.
    /// </summary>
    public void Reset_RaceModelDisplayRotation() => _raceModelDisplayContainer.rotation = Quaternion.Euler(new Vector3(0,25,0));
    

    /// <summary>
    /// Copies the saved character file's appearance onto _setRaceModel and its
    /// RaceModelEquipDisplay, then rebuilds the armor and weapon visuals. Apply_CharacterDisplay is
    /// called last so that it sees every field set above.
    /// </summary>
    private void Apply_RaceModelDisplayParams()
    {
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _playerAppProfile = _pdm._characterFile._appearanceProfile;
        RaceModelEquipDisplay _raceEquipDisplayScript = _setRaceModel.GetComponent<RaceModelEquipDisplay>();

        _setRaceModel._isCharacterCreationDisplay = false;
        // Width drives x, height drives y, and z stays at 1. The head is widened on x only.
        _setRaceModel._armatureTransform.localScale = new Vector3(_playerAppProfile._widthWeight, _playerAppProfile._heightWeight, 1f);
        _setRaceModel._headBoneTransform.localScale = new Vector3(_playerAppProfile._headWidth, 1f, 1f);
        _setRaceModel._displayBoobs = _playerAppProfile._displayBoobs;
        _setRaceModel._muzzleWeight = _playerAppProfile._muzzleWeight;
        _setRaceModel._bellyWeight = _playerAppProfile._bellyWeight;
        _setRaceModel._bottomWeight = _playerAppProfile._bottomWeight;
        _setRaceModel._torsoWeight = _playerAppProfile._torsoWeight;
        _setRaceModel._boobWeight = _playerAppProfile._boobWeight;
        _setRaceModel._armWeight = _playerAppProfile._armWeight;

        //Limit Proportions Option
        if (SettingsManager._current._limitProportionsToggle.isOn)
        {
            if (_setRaceModel._bellyWeight > 35)
            {
                _setRaceModel._bellyWeight = 35;
            }
            if (_setRaceModel._boobWeight > 40)
            {
                _setRaceModel._boobWeight = 40;
            }
            if (_setRaceModel._bottomWeight > 40)
            {
                _setRaceModel._bottomWeight = 40;
            }
        }
        _setRaceModel._SetTextureIndex = _playerAppProfile._setTexture;
        // Skin color is copied field by field into the model's existing profile, while the hair
        // and misc profiles are assigned whole.
        _setRaceModel._setSkinColorProfile._hue = _playerAppProfile._setSkinColorProfile._hue;
        _setRaceModel._setSkinColorProfile._brightness = _playerAppProfile._setSkinColorProfile._brightness;
        _setRaceModel._setSkinColorProfile._contrast = _playerAppProfile._setSkinColorProfile._contrast;
        _setRaceModel._setSkinColorProfile._saturation = _playerAppProfile._setSkinColorProfile._saturation;
        _setRaceModel._setHairColorProfile = _playerAppProfile._hairColorProfile;
        _setRaceModel._setMiscColorProfile = _playerAppProfile._miscColorProfile;
        _setRaceModel._hairHueIsBodyHue = _playerAppProfile._hairIsBodyColor;
        //Hue
        _raceEquipDisplayScript._helmDyeIndex = _playerAppProfile._helmDyeIndex;
        _raceEquipDisplayScript._chestDyeIndex = _playerAppProfile._chestDyeIndex;
        _raceEquipDisplayScript._legsDyeIndex = _playerAppProfile._legsDyeIndex;
        _raceEquipDisplayScript._capeDyeIndex = _playerAppProfile._capeDyeIndex;

        _setRaceModel._SetEarIndex = _playerAppProfile._setEar;
        _setRaceModel._SetMiscIndex = _playerAppProfile._setMisc;
        _setRaceModel._SetTailIndex = _playerAppProfile._setTail;
        _setRaceModel._SetHairIndex = _playerAppProfile._setHairStyle;
        _setRaceModel._SetEyeIndex = _playerAppProfile._setEye;
        _setRaceModel._SetMouthIndex = _playerAppProfile._setMouth;

        //Reset disabled
        _raceEquipDisplayScript.Remove_HelmDisplay();
        _raceEquipDisplayScript.Remove_ChestPieceDisplay();
        _raceEquipDisplayScript.Remove_LeggingsDisplay();
        _raceEquipDisplayScript.Remove_WeaponDisplay();

        //Refresh Armor states
        for (int i = 0; i < _pdm._characterFile._inventoryProfile.Length; i++)
        {
            if (!_pdm._characterFile._inventoryProfile[i]._isEquipped)
            {
                continue;
            }
            ScriptableItem _scriptArmor = GameManager._current.LocateItem(_pdm._characterFile._inventoryProfile[i]._itemName);
            if (_scriptArmor != null)
            {
                if (_scriptArmor._isArmor)
                {
                    // The cast relies on _isArmor being true only for ScriptableArmor instances;
                    // otherwise it throws.
                    ScriptableArmor _escriptArmor = (ScriptableArmor)_scriptArmor;
                    _raceEquipDisplayScript.Apply_ArmorDisplay(_escriptArmor);
                }
            }
        }

        //Weapons
        if (_pCombat._equippedWeapon)
        {
            // The weapon comes from PlayerCombat rather than from the profile loop above. With no
            // weapon, the "Hold_None" state is crossfaded with zero duration on animator layer 2.
            _raceEquipDisplayScript.Apply_WeaponDisplay(_pCombat._equippedWeapon);
        }
        else
        {
            _setRaceModel._raceAnimator.CrossFade("Hold_None", 0f, 2);
        }

        _setRaceModel.Apply_CharacterDisplay();
    }

    public enum InventoryTab { Gear, Consumable, Trade };
    /// <summary>
    /// The int comes from UI buttons and is cast without a range check; a value outside 0–2 matches
    /// no case and leaves the content scales unchanged. This method clears the highlights but does
    /// not set the new one, because Handle_ItemCellData does that on the next update.
    /// </summary>
    public void Init_InventoryTab(int _value)
    {
        _currentTab = (InventoryTab)_value;

        for (int i = 0; i < _tabButtonHighlights.Length; i++)
        {
            _tabButtonHighlights[i].SetActive(false);
            _inventoryTabButtons[i].interactable = true;
        }

        for (int i = 0; i < _tabButtonToolTips.Length; i++)
        {
            _tabButtonToolTips[i].SetActive(false);
        }

        switch (_currentTab)
        {
            case InventoryTab.Gear:

                // Tabs are hidden by scaling them to zero, so the hidden content objects stay
                // active and their slots remain in the hierarchy.
                _itemCell_gearContent.localScale = Vector3.one;
                _itemCell_consumableContent.localScale = Vector3.zero;
                _itemCell_tradeContent.localScale = Vector3.zero;

                break;
            case InventoryTab.Consumable:

                _itemCell_gearContent.localScale = Vector3.zero;
                _itemCell_consumableContent.localScale = Vector3.one;
                _itemCell_tradeContent.localScale = Vector3.zero;

                break;
            case InventoryTab.Trade:

                _itemCell_gearContent.localScale = Vector3.zero;
                _itemCell_consumableContent.localScale = Vector3.zero;
                _itemCell_tradeContent.localScale = Vector3.one;

                break;
        }
    }

    public void PromptEnable_QuantityPrompt(bool _isTrue)
    {
        _itemCell_quantityDropPromptElement.isEnabled = _isTrue;
    }

    public void PromptCmd_DropItemQuantity_InputField()
    {
        if (_bufferCommandRequest)
        {
            return;
        }

        if (!_mainPlayer)
        {
            return;
        }
        int _intValue;
        // When parsing fails, _intValue is left at 0, so empty or non-numeric text sends a drop of
        // 0. The quantity is sent as a currency drop.
        int.TryParse(_itemCell_quantityDropInputField.text, out _intValue);
        _pInventory.Cmd_DropCurrency(_intValue);
        _itemCell_quantityDropPromptElement.isEnabled = false;
        // This sets the buffer that the _bufferCommandRequest check above reads, blocking further
        // drops for half a second.
        Init_CommandBuffer(.5f);
    }

    public void PromptCmd_DropItem(int _quantity, int _itemID)
    {
        if (_bufferCommandRequest)
        {
            return;
        }

        // Negative quantities become 0 before sending; for example, -3 is sent as 0.
        if (_quantity <= 0)
        {
            _quantity = 0;
        }

        if (!_mainPlayer)
        {
            return;
        }
        _pInventory.Cmd_DropItem(_itemID, _quantity);

        //Buffer
        Init_CommandBuffer(.5f);
    }

    public void PromptCmd_UseItem(ScriptableConsumable _scriptConsumable, int _itemID)
    {
        if (!_mainPlayer)
        {
            return;
        }

        if (_mainPlayer._bufferingStatus)
        {
            return;
        }

        if (_bufferCommandRequest)
        {
            return;
        }

        //Consuming Food
        if (_scriptConsumable.GetType() == typeof(ScriptableConsumableEdible))
        {
            ScriptableConsumableEdible _escriptConsumable = (ScriptableConsumableEdible)_scriptConsumable;
            StatusEntity _mpStats = _mainPlayer.GetComponent<StatusEntity>();
            PlayerStats _pStats = _mainPlayer.GetComponent<PlayerStats>();

            //No Food while Dead
            if (_mainPlayer._currentPlayerCondition == PlayerCondition.Dead)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("You're Dead");
                return;
            }
            //No Town Food out of Town
            if (_mainPlayer._playerZoneType != ZoneType.Safe && _escriptConsumable._useOnlyInTown)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Safe Zone Only");
                return;
            }
            //No Healing Food while at Full Health
            if (_mpStats._currentHealth >= _pStats._statStruct._maxHealth && _escriptConsumable._healthRecovery > 0 && !(_escriptConsumable._manaRecovery > 0))
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
                return;
            }
            //No Mana Food while at Full Mana
            if (_mpStats._currentMana >= _pStats._statStruct._maxMana && _escriptConsumable._manaRecovery > 0 && !(_escriptConsumable._healthRecovery > 0))
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
                return;
            }
            //No Multipurpose Food while at Full Health and Mana
            if (_mpStats._currentHealth >= _pStats._statStruct._maxHealth && _mpStats._currentMana >= _pStats._statStruct._maxMana && _escriptConsumable._healthRecovery > 0 && _escriptConsumable._manaRecovery > 0)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
                return;
            }

        }

        _pInventory.Cmd_UseItem(_itemID);
        //Buffer
        Init_CommandBuffer(.5f);
    }


    /// <summary>
    /// All icons are hidden first, so slots with no matching equip stay empty. Each slot then scans
    /// every equip entry for a matching tag; if several entries match and carry an item, the last
    /// one's icon wins.
    /// </summary>
    public void Refresh_EquipCells()
    {
        if (!_mainPlayer)
        {
            return;
        }

        for (int i = 0; i < _equipSlots.Length; i++)
        {
            _equipSlots[i]._equipSlot_Icon.enabled = false;
        }

        for (int i = 0; i < _equipSlots.Length; i++)
        {
            for (int e = 0; e < _pEquipment._equips.Length; e++)
            {
                if (_pEquipment._equips[e]._equipTag == _equipSlots[i]._equipSlot_tag)
                {
                    if (_pEquipment._equips[e]._scriptableEquip)
                    {
                        _equipSlots[i]._equipSlot_Icon.enabled = true;
                        _equipSlots[i]._equipSlot_Icon.sprite = _pEquipment._equips[e]._scriptableEquip._itemIcon;
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Only the current tab's filled flags are reset. On the Gear tab, equipped items are placed
    /// from slot index 23 downward; three equipped items land in 23, 22 and 21. _itemSlots must
    /// have more than 23 entries, and more than 24 equipped items would push the index below zero.
    /// </summary>
    public void Sort_Items()
    {
        int _getEquipSlotIndex = 23;

        //Reset Availble Slots
        for (int i = 0; i < _itemSlots.Length; i++)
        {
            _itemSlots[i]._filledSlotTab[(int)_currentTab] = false;
        }
        
        //Fill Up Gear Tab
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            // Every entry in the inherited _listDataEntries must be an ItemListDataEntry, or this
            // cast throws.
            ItemListDataEntry _thisListData = (ItemListDataEntry)_listDataEntries[i];

            if (_currentTab == InventoryTab.Gear)
            {
                if (_thisListData._itemData._isEquipped)
                {
                    _thisListData._parentItemSlotUI = _itemSlots[_getEquipSlotIndex];
                    _thisListData._parentItemSlotUI._filledSlotTab[(int)_currentTab] = true;
                    _thisListData._itemData._slotNumber = _getEquipSlotIndex;
                    _getEquipSlotIndex--;
                }
            }
        }

        //Descend through other items
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            ItemListDataEntry _thisListData = (ItemListDataEntry)_listDataEntries[i];

            //Skip Equipped Gear
            if (_currentTab == InventoryTab.Gear)
            {
                if (_thisListData._itemData._isEquipped)
                {
                    continue;
                }
            }

            //Move towards Parent.
            if (_thisListData._itemTypeTab == _currentTab)
            {
                _thisListData._parentItemSlotUI = null;
                _thisListData.Relocate_DataEntryToEmptySlot();
            }
        }
    }

    public void PromptCmd_EquipItem(int _selectedID)
    {
        if (!_mainPlayer)
        {
            return;
        }

        if (_bufferCommandRequest)
        {
            return;
        }

        if (_mainPlayer._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }

        if (_mainPlayer._currentPlayerAction != PlayerAction.Idle)
        {
            return;
        }

        if (_mainPlayer._bufferingStatus)
        {
            return;
        }

        // This local copy shadows the _pInventory field and is fetched fresh, but _pEquipment
        // still comes from the field filled by Handle_ItemCellData.
        PlayerInventory _pInventory = _mainPlayer.GetComponent<PlayerInventory>();

        // _selectedID is used directly as an index into _heldItems. Its current equipped state
        // decides whether an equip or an unequip command is sent.
        if (!_pInventory._heldItems[_selectedID]._isEquipped)
        {
            _pEquipment.Cmd_EquipItem(_selectedID);
        }
        else
        {
            _pEquipment.Cmd_UnEquipItem(_selectedID);
        }
        Init_CommandBuffer(0.3f);
        _menuCellPromptElement.isEnabled = false;
    }

    public void PromptCmd_EquipReservedID()
    {
        if (!_mainPlayer)
        {
            return;
        }

        if (_bufferCommandRequest)
        {
            return;
        }

        // The stored ID is forwarded into PromptCmd_EquipItem, which repeats these checks along
        // with the condition, action and buffering guards.
        PromptCmd_EquipItem(_reservedEquipID);
    }
}
