/*
 * Shows one attribute row in the stats tab and lets the player stage points on it before they are
 * committed. Every frame Handle_AttributeData reads the main player's PlayerStats for this row's
 * _dataID. While no points are staged it copies the real value into _heldAttributeValue, and while
 * staging it shows the held value instead. The add and remove handlers move one point at a time
 * between _heldAttributeValue and the stats cell's shared _phantomAtbPoints pool, then ask the
 * stats cell to recompute its projected stats.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttributeListDataEntry : ListDataEntry
{
    [Header("Stats Cell ListData")]
    [SerializeField] Image _attributeIcon = null;
    [SerializeField] Text _attributeValueText = null;
    public Animator _attributeAnimator = null;
    public Button _attributeButton_singlePoint;
    public Button _attributeButton_removePoint;

    public bool _isApplyingAttributePoints = false;
    public int _heldAttributeValue = 0;
    public int _pointsPutIn = 0;

    GameManager _gm;
    PlayerStats _pStats;

    void Update() => Handle_AttributeData();

    void Handle_AttributeData()
    {
        // Returns early until both the game manager and the main player exist, so the lookups
        // below never run against a missing singleton.
        if (!GameManager._current)
            return;

        if (!Player._mainPlayer)
            return;

        // PlayerStats is fetched once and cached for later frames.
        if (_pStats == null)
        {
            _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        }

        // The actual increment taking place visually are a phantom set of points that gets accumulated when
        // applied in the Applying Attribute points method, from there, the phantom points are fed into the method itself,
        // and are applied, confirming the actual changes.
        if (_pStats._playerAttributes[_dataID]._attributeName == string.Empty)
        {
            return;
        }

        _gm = GameManager._current;
        _dataNameText.text = _gm._statLogics._statAttributes[_dataID]._attributeName;
        _attributeIcon.sprite = _gm._statLogics._statAttributes[_dataID]._attributeIcon;

        if (!_isApplyingAttributePoints)
        {
            // While not staging, add is enabled only if the shared pool holds at least one point,
            // and remove stays off because nothing has been put in on this row.
            _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints >= 1;
            _attributeButton_removePoint.interactable = false;

            _attributeValueText.text = string.Format("{0}", _pStats._playerAttributes[_dataID]._attributeValue);
            // Keeping the held value in step with the real value lets the first add count up from
            // it: real 5 gives held 5, and one click shows 6.
            _heldAttributeValue = _pStats._playerAttributes[_dataID]._attributeValue;
            _attributeValueText.color = Color.white;
            _pointsPutIn = 0;
        }
        else
        {
            _attributeValueText.text = string.Format("{0}", _heldAttributeValue);

            // Green marks a row with staged points; it returns to white only once staging ends and
            // the branch above runs again.
            if (_pointsPutIn > 0)
                _attributeValueText.color = Color.green;

            _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints > 0;
            _attributeButton_removePoint.interactable = _pointsPutIn > 0;
        }
    }

    public void Init_ApplyAttributePoint()
    {
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        // Staging is refused when the player has no real unspent points, whatever the phantom pool
        // says.
        if (pStats._currentAttributePoints <= 0)
            return;

        _isApplyingAttributePoints = true;
        _heldAttributeValue++;
        _pointsPutIn++;

        // Spends from the shared pool and reprojects, so the add buttons on every row and the
        // stats preview update together: pool 3, one click gives pool 2, held +1, _pointsPutIn 1.
        TabMenu._current._statsCell._phantomAtbPoints--;
        TabMenu._current._statsCell.Project_PhantomAttributeStats();
    }
    public void Init_RemoveAttributePoint()
    {
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        if (!_isApplyingAttributePoints)
            return;

        if (pStats._currentAttributePoints <= 0)
            return;

        // With nothing staged on this row, the staging flag is only cleared and no point goes back
        // to the pool.
        if (!(_pointsPutIn > 0))
        {
            _isApplyingAttributePoints = false;
            return;
        }

        _heldAttributeValue--;
        _pointsPutIn--;

        TabMenu._current._statsCell._phantomAtbPoints++;
        TabMenu._current._statsCell.Project_PhantomAttributeStats();

        // Removing the last staged point ends staging, so the next Update shows the real value
        // again.
        if (_pointsPutIn == 0)
        {
            _isApplyingAttributePoints = false;
        }
    }
}
