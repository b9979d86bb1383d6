/*
 * Builds and pages a zone selection menu for the current WorldPortal. Refresh_ZoneEntries destroys
 * the old entries and page containers. It then creates one entry per portal slot, grouped into
 * pages of eight, with only the first page visible. Change_ZoneSelectionPage steps pages through
 * the _CurrentZoneSelectionPage property and selects the first entry on the shown page. Update
 * shows the menu only while _isOpen is set and the player is not buffering, and it flags the entry
 * matching the portal's selected index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZoneSelectionManager : MonoBehaviour
{
    /*---------------------------------------------------------*/
    #region Zone Selection Variables
    /*---------------------------------------------------------*/

    public static ZoneSelectionManager _current;

    /// <summary>
    /// Spawned entries in slot order, so list index i corresponds to portal slot i.
    /// </summary>
    List<GameObject> _zoneSelectPrefabs = new List<GameObject>();
    List<GameObject> _zoneSelectContentContainers = new List<GameObject>();

    [Header("Zone Select Management")]
    [SerializeField] MenuElement _zoneSelectElement = null;

    [Space]
    [SerializeField] GameObject _zoneSelectPrefab = null;
    [SerializeField] GameObject _contentContainerPrefab = null;
    [SerializeField] Transform _mainContainer = null;

    [Space]
    [SerializeField] Button _previousPageButton;
    [SerializeField] Button _nextPageButton;

    [Space]
    [SerializeField] ZoneSelectionFilter _currentSelectionFilter = ZoneSelectionFilter.All;
    [SerializeField] GameObject[] _filterTabToolTips;

    int _currentZoneSelectionPage = 0;
    public int _CurrentZoneSelectionPage
    {
        get
        {
            return _currentZoneSelectionPage;
        }

        // Disables the previous button at or below zero and the next button at or past the last
        // page. Values above the last page are clamped to it: with 3 pages, 2 + 1 becomes 2. The
        // buttons are re-enabled by Change_ZoneSelectionPage before each step.
        set
        {
            if (value <= 0)
            {
                _currentZoneSelectionPage = 0;
                _previousPageButton.interactable = false;
            }

            if (value >= _zoneSelectContentContainers.Count - 1)
            {
                value = _zoneSelectContentContainers.Count - 1;
                _nextPageButton.interactable = false;
            }

            _currentZoneSelectionPage = value;
        }
    }

    public WorldPortal _worldPortal = null;
    public bool _isOpen = false;

    #endregion
    /*---------------------------------------------------------*/

    void Awake()
    {
        _current = this;
    }

    void Start()
    {
        for (int i = 0; i < _filterTabToolTips.Length; i++)
        {
            _filterTabToolTips[i].SetActive(false);
        }
    }

    void Update()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        _zoneSelectElement.isEnabled = _isOpen && !Player._mainPlayer._bufferingStatus ? true : false;

        for (int i = 0; i < _zoneSelectPrefabs.Count; i++)
        {
            // Only the entry whose index equals the portal's selected entry is marked, and every
            // other entry is cleared each frame.
            if (i == _worldPortal._selectedPortalEntry)
            {
                _zoneSelectPrefabs[i].GetComponent<ZoneSelectionEntry>()._isSelected = true;
            }
            else
            {
                _zoneSelectPrefabs[i].GetComponent<ZoneSelectionEntry>()._isSelected = false;
            }
        }
    }

    public void Select_ZoneFilter(int _value)
    {
        _currentSelectionFilter = (ZoneSelectionFilter) _value;

        switch (_currentSelectionFilter)
        {
            case ZoneSelectionFilter.All:
            break;

            case ZoneSelectionFilter.Field:
            break;

            case ZoneSelectionFilter.Dungeon:
            break;

            case ZoneSelectionFilter.Arena:
            break;

            case ZoneSelectionFilter.Safe:
            break;
        }

        // Picking any filter hides all filter tab tooltips, matching their hidden state from
        // Start.
        for (int i = 0; i < _filterTabToolTips.Length; i++)
        {
            _filterTabToolTips[i].SetActive(false);
        }
    }

    public void Refresh_ZoneEntries()
    {
        if (!_worldPortal)
        {
            return;
        }

        /*-------------------------------------------------------*/
        #region Reset Dynamic Zone Content Containers

        _currentZoneSelectionPage = 0;
        
        // Old entries and containers are destroyed and both lists cleared, so the lists hold only
        // objects from this refresh.
        for (int i = 0; i < _zoneSelectPrefabs.Count; i++)
        {
            Destroy(_zoneSelectPrefabs[i]);
        }

        for (int i = 0; i < _zoneSelectContentContainers.Count; i++)
        {
            Destroy(_zoneSelectContentContainers[i]);
        }

        _zoneSelectPrefabs.Clear();
        _zoneSelectContentContainers.Clear();

        #endregion
        /*-------------------------------------------------------*/

        GameObject newZoneSelectContainerClone = Instantiate(_contentContainerPrefab, _mainContainer);
        Transform _activeTransform = newZoneSelectContainerClone.transform;
        _zoneSelectContentContainers.Add(newZoneSelectContainerClone);

        for (int i = 0; i < _worldPortal._worldPortalSlots.Length; i++)
        {
            if (i % 8 == 0)
            {
                // Tests the first container, which stays full after eight entries. With 20 slots,
                // i = 8 and i = 16 each add a page, giving pages of 8, 8 and 4.
                if (_zoneSelectContentContainers[0].transform.childCount >= 8)
                {
                    GameObject newZoneSelectContainerCloneAlt = Instantiate(_contentContainerPrefab, _mainContainer);
                    _activeTransform = newZoneSelectContainerCloneAlt.transform;
                    _zoneSelectContentContainers.Add(newZoneSelectContainerCloneAlt);

                    // Extra pages start hidden, so only the first page shows after a refresh.
                    newZoneSelectContainerCloneAlt.SetActive(false);
                }
            }

            GameObject newZoneSelectClone = Instantiate(_zoneSelectPrefab, _activeTransform);
            ZoneSelectionEntry zoneSelectEntry = newZoneSelectClone.GetComponent<ZoneSelectionEntry>();

            zoneSelectEntry._zoneTitleText.text = _worldPortal._worldPortalSlots[i]._mapCaptionTitle;
            zoneSelectEntry._zoneType = _worldPortal._worldPortalSlots[i]._mapZoneType;
            zoneSelectEntry._dataID = i;

            _zoneSelectPrefabs.Add(newZoneSelectClone);
        }

        // Both buttons start disabled, and next is enabled only when a second page exists.
        _previousPageButton.interactable = false;
        _nextPageButton.interactable = false;

        if (_zoneSelectContentContainers.Count > 1)
        {
            _nextPageButton.interactable = true;
        }
    }

    public void Change_ZoneSelectionPage(int _value)
    {
        _previousPageButton.interactable = true;
        _nextPageButton.interactable = true;
        // Both buttons are enabled first, so the setter only has to disable the one at an edge.
        _CurrentZoneSelectionPage += _value;

        for (int i = 0; i < _zoneSelectContentContainers.Count; i++)
        {
            if (i == _currentZoneSelectionPage)
            {
                _zoneSelectContentContainers[i].SetActive(true);
                // Selects the first entry of the shown page, for example entry 16 on page 2.
                _worldPortal._SelectedPortalEntry = 8 * i;
            }
            else
            {
                _zoneSelectContentContainers[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Members map by declaration order from the int given to Select_ZoneFilter: 0 is All and 4 is
    /// Safe.
    /// </summary>
    enum ZoneSelectionFilter
    {
        All,
        Field,
        Dungeon,
        Arena,
        Safe
    }
}
