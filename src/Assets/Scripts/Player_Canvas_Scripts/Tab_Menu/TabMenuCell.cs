/*
 * Base for each tab menu cell: it caches its MenuElement and RectTransform. Each frame it either
 * clears its list rows when the game manager or main player is missing, or caches the main player
 * and calls the subclass's Handle_CellUpdate. It also offers a timed request buffer through
 * _bufferCommandRequest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// RequireComponent makes sure the MenuElement fetched in Awake exists.
/// </summary>
[RequireComponent(typeof(MenuElement))]
public abstract class TabMenuCell : MonoBehaviour
{
    #region "Variables"

    [Header("In Game Menu Cell")]
    public string _menuCell_tag = string.Empty;
    [HideInInspector] public Player _mainPlayer;
    [HideInInspector] public MenuElement _menuCellElement = null;
    [HideInInspector] public RectTransform _menuCellRect = null;
    public bool _bufferCommandRequest = false;

    // Scroll View List
    [Header("Menu Cell Scrollview List")]
    public GameObject _listDataObject_prefab = null;
    public Transform _cell_ScrollViewContent = null;
    public List<ListDataEntry> _listDataEntries = new List<ListDataEntry>();

    // Prompt Window
    [Header("Menu Cell Prompt Window")]
    public MenuElement _menuCellPromptElement = null;
    public Button[] _menuCellPromptButtons = new Button[2];
    #endregion

    public abstract void Handle_CellUpdate();
    void Awake()
    {
        _menuCellElement = GetComponent<MenuElement>();
        _menuCellRect = GetComponent<RectTransform>();
    }
    void Update()
    {
        if (!GameManager._current || !Player._mainPlayer)
        {
            Clear_ListData();
        }
        else
        {
            if (_mainPlayer == null)
            {
                _mainPlayer = Player._mainPlayer;
            }

            Handle_CellUpdate();
        }
    }

    /// <summary>
    /// Destroys each row's GameObject and empties the list, so no rows from a previous player
    /// remain.
    /// </summary>
    public void Clear_ListData()
    {
        if (!(_listDataEntries.Count > 0))
            return;

        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            Destroy(_listDataEntries[i].gameObject);
        }
        _listDataEntries.Clear();
    }

    #region "Functions"
    /// <summary>
    /// Further calls while a reset is pending are ignored, so the window is never extended: calls
    /// at 0 s and 0.3 s with time 1 clear the flag at 1 s.
    /// </summary>
    public void Init_CommandBuffer(float time)
    {
        if (!IsInvoking("Refresh_CommandBufferRequester"))
        {
            _bufferCommandRequest = true;
            Invoke("Refresh_CommandBufferRequester", time);
        }
    }
    void Refresh_CommandBufferRequester() => _bufferCommandRequest = false;
    #endregion
}
