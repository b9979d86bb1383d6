/*
 * Displays one zone choice in the zone selection menu. ZoneSelectionManager fills the title, type
 * and _dataID, and sets _isSelected each frame. Every frame the entry mirrors _isSelected onto its
 * selector object and picks its icon from _zoneType. Select_Entry writes _dataID to the portal's
 * selected entry, which the manager then turns back into _isSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoneSelectionEntry : MonoBehaviour
{
    /*-------------------------------------------------------*/
    #region Zone Selection Entry

    public ZoneType _zoneType = ZoneType.Field;

    #endregion
    /*-------------------------------------------------------*/
    #region Exposed Reference Variables

    [SerializeField] Sprite _fieldZoneIcon = null;
    [SerializeField] Sprite _dungeonZoneIcon = null;
    [SerializeField] Sprite _arenaZoneIcon = null;
    [SerializeField] Sprite _safeZoneIcon = null;

    [Header("Dynamic Reference Variables")]
    public Text _zoneTitleText = null;
    public Image _zoneIcon = null;
    public GameObject _zoneSelector = null;

    public bool _isSelected = false;
    public int _dataID = 0;

    #endregion
    /*-------------------------------------------------------*/

    void Awake()
    {
        // Keeps the selector hidden until the first Update applies _isSelected.
        _zoneSelector.SetActive(false);
    }

    void Update()
    {
        _zoneSelector.SetActive(_isSelected);

        // A zone type not listed here leaves the icon sprite unchanged.
        switch (_zoneType)
        {
            case ZoneType.Field:
                _zoneIcon.sprite = _fieldZoneIcon;
            break;

            case ZoneType.Dungeon:
                _zoneIcon.sprite = _dungeonZoneIcon;
            break;

            case ZoneType.Arena:
                _zoneIcon.sprite = _arenaZoneIcon;
            break;

            case ZoneType.Safe:
                _zoneIcon.sprite = _safeZoneIcon;
            break;
        }
    }

    public void Select_Entry()
    {
        // _dataID is the portal slot index, so clicking an entry selects that slot on the current
        // portal.
        ZoneSelectionManager._current._worldPortal._SelectedPortalEntry = this._dataID;
    }
}
