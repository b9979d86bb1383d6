/*
 * Runs the in-game tab menu as a single instance reached through _current. Until a main player
 * exists it keeps the menu hidden and clears every cell's list each frame. After that it toggles
 * the menu on the stat menu key, closes it while the player is buffering, not active, or while
 * settings are open, and shows only the selected cell. Start caches the cells by their concrete
 * type so other scripts can reach the stats, skills and item cells. It also builds, parents and
 * removes item rows from the player's inventory, and refreshes the equip cells and current
 * inventory tab after each change.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class TabMenu : MonoBehaviour
{
    #region "Variables"

    Player _mainPlayer = null;
    PlayerInventory _pInventory = null;

    [Header("In-Game Menu UI Parameters")]
    [SerializeField] MenuElement _dollyElement = null;
    [SerializeField] CanvasGroup _baseCanvasGroup = null;
    public bool _isOpen = false;

    // Cells.
    [Header("Cells")]
    [SerializeField] TabMenuCell[] _menuCells = new TabMenuCell[4];
    [SerializeField] Button _button_previousCell;
    [SerializeField] Button _button_nextCell;
    [HideInInspector] public StatsMenuCell _statsCell;
    [HideInInspector] public SkillsMenuCell _skillsCell;
    [HideInInspector] public ItemMenuCell _itemCell;

    // Points Available Doll.
    [SerializeField] GameObject _pointsAvailDolly_L;
    [SerializeField] GameObject _pointsAvailDolly_R;

    int _currentCellSelection = 0;
    public int _CurrentCellSelection {
        get { return _currentCellSelection; }
        // Setting the selection closes the item cell's prompt and clamps the value to the cell
        // range: with four cells, 5 becomes 3 and -1 becomes 0.
        set {
            _itemCell._menuCellPromptElement.isEnabled = false;
            if (value < 0)
            {
                value = 0;
            }

            if (value > _menuCells.Length - 1)
            {
                value = _menuCells.Length - 1;
            }

            _currentCellSelection = value;
        }
    }

    public int _selectedListID = 0;

    // Prompt Window
    [Header("Prompt Window")]
    [SerializeField] Vector3 _adjustedMousePosPromptSpawn = Vector3.zero;
    [SerializeField] float _promptSpawnEdgeDetection = 0.938f;

    // Audio
    [Header("Audio")]
    [SerializeField] AudioSource _aSrc = null;
    [SerializeField] AudioClip _openTabMenu;
    [SerializeField] AudioClip _closeTabMenu;

    public static TabMenu _current { get; private set; }
    #endregion

    #region "Main Logic."
    void Awake()
    {
        // A second instance destroys its own GameObject and stops, leaving the first as _current.
        if (_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Both "points available" markers start hidden until Handle_TabMenuControl sets them.
        _pointsAvailDolly_L.SetActive(false);
        _pointsAvailDolly_R.SetActive(false);
    }

    void Start()
    {
        Cache_MenuCellTypes();
    }

    void Cache_MenuCellTypes()
    {
        for (int i = 0; i < _menuCells.Length; i++)
        {
            // Checks match exact runtime types; if two cells share a type, the later one in the
            // array is kept.
            if (_menuCells[i].GetType() == typeof(StatsMenuCell))
            {
                _statsCell = (StatsMenuCell)_menuCells[i];
            }
            if (_menuCells[i].GetType() == typeof(SkillsMenuCell))
            {
                _skillsCell = (SkillsMenuCell)_menuCells[i];
            }
            if (_menuCells[i].GetType() == typeof(ItemMenuCell))
            {
                _itemCell = (ItemMenuCell)_menuCells[i];
            }
        }
    }

    void Update()
    {
        if (!_mainPlayer)
        {
            Handle_LocateMainPlayer();
        }
        else
        {
            Handle_TabMenuControl();
        }
    }

    void Handle_LocateMainPlayer()
    {
        // Runs each frame until a main player appears, keeping the menu invisible and every cell
        // empty; once one is found it caches the inventory and returns to the first cell.
        _baseCanvasGroup.alpha = 0;
        _dollyElement.isEnabled = false;
        _isOpen = false;

        for (int i = 0; i < _menuCells.Length; i++)
        {
            _menuCells[i]._menuCellElement.isEnabled = false;
            _menuCells[i].Clear_ListData();
        }

        if (Player._mainPlayer)
        {
            _mainPlayer = Player._mainPlayer;
            _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
            _baseCanvasGroup.alpha = 1;
            _CurrentCellSelection = 0;
        }
    }

    public void Close_TabMenu()
    {
        _dollyElement.isEnabled = false;
        _aSrc.PlayOneShot(_closeTabMenu, 0.75f);
        ToolTipManager._current.Disable_AllTooltips();
    }

    void Handle_TabMenuControl()
    {
        // Menu sounds are muted while the player is buffering.
        _aSrc.enabled = !_mainPlayer._bufferingStatus;

        // Dolly
        if (_mainPlayer._bufferingStatus || _mainPlayer._currentPlayerCondition != PlayerCondition.Active || SettingsManager._current._isOpen)
        {
            _isOpen = false;
            _dollyElement.isEnabled = false;
            return;
        }
        else
        {
            // _isOpen follows the dolly element, so it reads true only while the menu is shown and
            // nothing blocks it.
            _isOpen = _dollyElement.isEnabled;

            if (Input.GetKeyDown(InputControlManager.current.statMenu))
            {
                if (_dollyElement.isEnabled)
                {
                    Close_TabMenu();
                }
                else
                {
                    _aSrc.PlayOneShot(_openTabMenu, 0.75f);
                    _dollyElement.isEnabled = true;
                }
            }
        }

        // Handle Control Buttons
        Handle_TraverseButtonControl();

        // The left marker shows on cell 1 when there are unspent attribute points and on cell 2
        // when there are unspent skill points; the right marker shows on cell 0 when there are
        // skill points.
        bool _hasPoints = _mainPlayer.GetComponent<PlayerStats>()._currentAttributePoints > 0 && _currentCellSelection == 1;
        bool _hasSkill = _mainPlayer.GetComponent<PlayerStats>()._currentSkillPoints > 0 && _currentCellSelection == 2;
        _pointsAvailDolly_L.SetActive(_hasPoints || _hasSkill);

        bool _skillPoints = _mainPlayer.GetComponent<PlayerStats>()._currentSkillPoints > 0 && _currentCellSelection == 0;
        _pointsAvailDolly_R.SetActive(_skillPoints);

        // Cell On-Off Toggle.
        _menuCells[_currentCellSelection]._menuCellElement.isEnabled = true;
        // Every cell other than the selected one is switched off, so only one cell shows at a
        // time.
        for (int i = 0; i < _menuCells.Length; i++)
        {
            if (i == _currentCellSelection)
            {
                continue;
            }

            if (_menuCells[i]._menuCellElement.isEnabled)
            {
                _menuCells[i]._menuCellElement.isEnabled = false;
            }
        }
    }

    /// <summary>
    /// Hides previous or next at either end of the range and labels each visible button with the
    /// neighbouring cell's tag: on cell 0 of three, only next shows, labelled with cell 1's tag.
    /// </summary>
    void Handle_TraverseButtonControl()
    {
        // Traverse Button Controls
        if (_currentCellSelection <= 0)
        {
            _button_previousCell.gameObject.SetActive(false);
        }
        else
        {
            _button_previousCell.gameObject.SetActive(true);
        }

        if (_currentCellSelection >= _menuCells.Length - 1)
        {
            _button_nextCell.gameObject.SetActive(false);
        }
        else
        {
            _button_nextCell.gameObject.SetActive(true);
        }

        if (_currentCellSelection > 0)
        {
            _button_previousCell.GetComponentInChildren<Text>().text = $"{_menuCells[_currentCellSelection - 1]._menuCell_tag}";
        }
        if (_currentCellSelection < _menuCells.Length - 1)
        {
            _button_nextCell.GetComponentInChildren<Text>().text = $"{_menuCells[_currentCellSelection + 1]._menuCell_tag}";
        }
    }

    /// <summary>
    /// Resets the item cell's model rotation before moving; the setter clamps the value, so
    /// stepping past the last cell stays on it.
    /// </summary>
    public void SelectNextCell()
    {
        _aSrc.PlayOneShot(_closeTabMenu, 0.55f);
        _itemCell.Reset_RaceModelDisplayRotation();
        _CurrentCellSelection++;
    }
    public void SelectPreviousCell()
    {
        _aSrc.PlayOneShot(_closeTabMenu, 0.55f);
        _itemCell.Reset_RaceModelDisplayRotation();
        _CurrentCellSelection--;
    }

    public void Create_AllItemListDataEntries()
    {
        // Builds a row for each held item whose item asset is present; _scriptableItems is read at
        // the same index as _heldItems.
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            if (_pInventory._scriptableItems[i] != null)
            {
                Create_ItemListData(i);
            }
        }

        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }

    public void Create_ItemListData(int _id)
    {
        ScriptableItem _scriptableItem = _pInventory._scriptableItems[_id];
        TabMenuCell _cell = _itemCell;

        GameObject _newListData = Instantiate(_cell._listDataObject_prefab);
        ItemListDataEntry _itemListEntry = _newListData.GetComponent<ItemListDataEntry>();

        _itemListEntry._itemData = _pInventory._heldItems[_id];
        _itemListEntry._scriptableItem = _scriptableItem;

        _cell._listDataEntries.Add(_itemListEntry);
        _itemListEntry.Apply_ItemDataInfo();

        // Determine Parent Content by category.
        if (_itemListEntry._scriptableItem._isEquipmentItem) _newListData.transform.SetParent(_itemCell._itemCell_gearContent);
        if (_itemListEntry._scriptableItem._isConsumableItem) _newListData.transform.SetParent(_itemCell._itemCell_consumableContent);
        if (!_itemListEntry._scriptableItem._isConsumableItem && !_itemListEntry._scriptableItem._isEquipmentItem) _newListData.transform.SetParent(_itemCell._itemCell_tradeContent);

        // World position and local scale are reset after reparenting so the row starts at the
        // origin at unit scale.
        _newListData.transform.position = Vector2.zero;
        _newListData.transform.localScale = Vector2.one;

        // Refresh Inventory.
        this._itemCell.Refresh_EquipCells();
        this._itemCell.Init_InventoryTab((int)this._itemCell._currentTab);
    }

    /// <summary>
    /// Destroys and removes rows whose _dataID matches, then refreshes the equip cells and the
    /// current tab.
    /// </summary>
    public void Destroy_ItemCells_SingleListData(int _id)
    {
        for (int i = 0; i < _itemCell._listDataEntries.Count; i++)
        {
            if (_itemCell._listDataEntries[i]._dataID == _id)
            {
                Destroy(_itemCell._listDataEntries[i].gameObject);
                _itemCell._listDataEntries.RemoveAt(i);
            }
        }

        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }
    #endregion
}
