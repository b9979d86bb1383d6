/*
 * Fills the stats tab every frame from the main player's PlayerStats, PlayerVisual and
 * StatusEntity, and coordinates attribute staging across all attribute rows. Rows stage points
 * against the shared _phantomAtbPoints pool and call Project_PhantomAttributeStats. That method
 * rebuilds _projectionStatStruct from the base stats, each row's held value and the player's
 * equipment. Apply_StatsCellData then shows lime gains where the projection beats the current
 * stats, keeps _globalApplyingAttributePoints in step with the rows, and refills the pool from the
 * real unspent points whenever nothing is staged. Apply_AttributePoints collects every row's held
 * value and staged count and passes them to PlayerStats in one call.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class StatsMenuCell : TabMenuCell
{
    // Stats Cell
    [SerializeField] Text _statsCell_nicknameTag = null;
    [SerializeField] Text _statsCell_raceTag = null;
    [SerializeField] Text _statsCell_levelCounter = null;
    [SerializeField] Text _statsCell_baseClassTag = null;
    [SerializeField] Text _statsCell_subClassTag = null;
    [SerializeField] Text _statsCell_experience = null;

    [SerializeField] Text _statsCell_maxHealthCounter = null;
    [SerializeField] Text _statsCell_maxManaCounter = null;
    [SerializeField] Text _statsCell_maxStaminaCounter = null;
    [SerializeField] Text _statsCell_attackCounter = null;
    [SerializeField] Text _statsCell_magicAttackCounter = null;
    [SerializeField] Text _statsCell_defenseCounter = null;
    [SerializeField] Text _statsCell_evasionCounter = null;
    [SerializeField] Text _statsCell_critCounter = null;

    [Header("Stats Cell")]
    [SerializeField] Text _statsCell_attributePointCounter = null;
    [SerializeField] Button _statsCell_applyAttributePointsButton = null;

    /// <summary>
    /// Preview of the stats once staged points are counted; it is read for display only while
    /// _globalApplyingAttributePoints is true.
    /// </summary>
    public StatStruct _projectionStatStruct;
    /// <summary>
    /// True while any row has staged points; it drives the apply button, the projected gains and
    /// which point count is shown.
    /// </summary>
    public bool _globalApplyingAttributePoints = false;
    /// <summary>
    /// Points left after staging, shared by every row; it is refilled from the real unspent count
    /// on each frame with no staging.
    /// </summary>
    public int _phantomAtbPoints = 0;

    #region "Main Logic"

    public override void Handle_CellUpdate()
    {
        Apply_StatsCellData();
    }

    public void Apply_StatsCellData()
    {
        PlayerStats pStats = _mainPlayer.GetComponent<PlayerStats>();
        PlayerVisual pVisual = _mainPlayer.GetComponent<PlayerVisual>();
        StatusEntity statusEntity = _mainPlayer.GetComponent<StatusEntity>();
        StatStruct statStruct = pStats._statStruct;

        _statsCell_nicknameTag.text = $"{_mainPlayer._nickname}";
        _statsCell_levelCounter.text = string.Format("{0}", pStats._currentLevel);

        _statsCell_raceTag.text = $"{pVisual._playerAppearanceStruct._setRaceTag}";
        _statsCell_experience.text = string.Format("{0} / {1}", pStats._currentExp, pStats._statStruct._experience);

        // Class Changes
        if (pStats._baseClass)
        {
            _statsCell_baseClassTag.text = $"{pStats._baseClass._baseClassName}";
        }
        else
        {
            _statsCell_baseClassTag.text = $"{GameManager._current._statLogics._emptyClassName}";
        }

        // While staging, the same current values are written first and then given projected
        // suffixes below.
        if (_globalApplyingAttributePoints)
        {
            _statsCell_maxHealthCounter.text = string.Format("{0} / {1}", statusEntity._currentHealth, statStruct._maxHealth);
            _statsCell_maxManaCounter.text = string.Format("{0} / {1}", statusEntity._currentMana, statStruct._maxMana);
            _statsCell_maxStaminaCounter.text = string.Format("{0} / {1}", statusEntity._currentStamina, statStruct._maxStamina);
            _statsCell_attackCounter.text = string.Format("{0}", statStruct._attack);
            _statsCell_magicAttackCounter.text = string.Format("{0}", statStruct._magicAttack);
            _statsCell_defenseCounter.text = string.Format("{0}", statStruct._defense);

            // Evasion and crit are stored as fractions and shown as percentages with two decimals:
            // 0.0525 becomes "5.25%".
            float evasion = statStruct._evasion;
            evasion *= 100f;
            float critical = statStruct._criticalRate;
            critical *= 100f;

            _statsCell_evasionCounter.text = evasion.ToString("F2") + "%";
            _statsCell_critCounter.text = critical.ToString("F2") + "%";

            // Project Stats Visuals.
            if (_globalApplyingAttributePoints)
            {
                // A stat gets a lime rich-text suffix only when the projection is higher: current
                // max health 120 and projected 135 shows "+(15)".
                if (_projectionStatStruct._maxHealth > statStruct._maxHealth)
                {
                    _statsCell_maxHealthCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._maxHealth - statStruct._maxHealth);
                }
                if (_projectionStatStruct._maxMana > statStruct._maxMana)
                {
                    _statsCell_maxManaCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._maxMana - statStruct._maxMana);
                }
                if (_projectionStatStruct._maxStamina > statStruct._maxStamina)
                {
                    _statsCell_maxStaminaCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._maxStamina - statStruct._maxStamina);
                }
                if (_projectionStatStruct._attack > statStruct._attack)
                {
                    _statsCell_attackCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._attack - statStruct._attack);
                }
                // Crit and evasion show the projected total percentage in brackets, not the
                // difference.
                if (_projectionStatStruct._criticalRate > statStruct._criticalRate)
                {
                    _statsCell_critCounter.text += " <color=lime>(" + (_projectionStatStruct._criticalRate * 100f).ToString("F2") + "%)</color>";
                }
                if (_projectionStatStruct._magicAttack > statStruct._magicAttack)
                {
                    _statsCell_magicAttackCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._magicAttack - statStruct._magicAttack);
                }
                if (_projectionStatStruct._defense > statStruct._defense)
                {
                    _statsCell_defenseCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._defense - statStruct._defense);
                }
                if (_projectionStatStruct._evasion > statStruct._evasion)
                {
                    _statsCell_evasionCounter.text += " <color=lime>(" + (_projectionStatStruct._evasion * 100f).ToString("F2") + "%)</color>";
                }
            }
        }
        else
        {
            _statsCell_maxHealthCounter.text = string.Format("{0} / {1}", statusEntity._currentHealth, statStruct._maxHealth);
            _statsCell_maxManaCounter.text = string.Format("{0} / {1}", statusEntity._currentMana, statStruct._maxMana);
            _statsCell_maxStaminaCounter.text = string.Format("{0} / {1}", statusEntity._currentStamina, statStruct._maxStamina);
            _statsCell_attackCounter.text = string.Format("{0}", statStruct._attack);
            _statsCell_magicAttackCounter.text = string.Format("{0}", statStruct._magicAttack);
            _statsCell_defenseCounter.text = string.Format("{0}", statStruct._defense);

            float evasion = statStruct._evasion;
            evasion *= 100f;
            float critical = statStruct._criticalRate;
            critical *= 100f;

            _statsCell_evasionCounter.text = evasion.ToString("F2") + "%";
            _statsCell_critCounter.text = critical.ToString("F2") + "%";
        }

        // Phantom Atb Logic.
        if (_phantomAtbPoints <= 0)
        {
            _phantomAtbPoints = 0;
        }

        // Closing the tab menu while staging drops the staged points on every row and resets the
        // projection to the base stats.
        if (!TabMenu._current._isOpen & _globalApplyingAttributePoints)
        {
            for (int i = 0; i < _listDataEntries.Count; i++)
            {
                // The cast expects each entry in this cell to be a row created by
                // Create_StatListData.
                AttributeListDataEntry atbEntries = (AttributeListDataEntry)_listDataEntries[i];

                atbEntries._isApplyingAttributePoints = false;
                atbEntries._pointsPutIn = 0;
            }
            _projectionStatStruct = GameManager._current._statLogics._baseStatStruct;
            _globalApplyingAttributePoints = false;
        }

        // The button follows the flag as it stood before this frame's checks below.
        _statsCell_applyAttributePointsButton.interactable = _globalApplyingAttributePoints;

        // Apply code.
        if (_phantomAtbPoints == pStats._currentAttributePoints)
        {
            _globalApplyingAttributePoints = false;
        }

        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry atbEntries = (AttributeListDataEntry)_listDataEntries[i];

            if (atbEntries._isApplyingAttributePoints && !_globalApplyingAttributePoints)
            {
                _globalApplyingAttributePoints = true;
                break;
            }
        }

        // While staging, the counter shows the remaining pool. Otherwise it shows the real unspent
        // points and refills the pool from them: 4 real points give a pool of 4 for the rows to
        // draw from.
        if (_globalApplyingAttributePoints)
        {
            _statsCell_attributePointCounter.text = string.Format("{0}", _phantomAtbPoints);
        }
        else
        {
            _statsCell_attributePointCounter.text = string.Format("{0}", pStats._currentAttributePoints);
            _phantomAtbPoints = pStats._currentAttributePoints;
        }
    }

    public void Project_PhantomAttributeStats()
    {
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        // Projection runs only for a local player.
        if (!pStats.isLocalPlayer) return;

        // Starting from the base stats on every call keeps repeated clicks from stacking; each
        // attribute asset then adds its effect for its row's held value, and equipment is applied
        // last.
        _projectionStatStruct = GameManager._current._statLogics._baseStatStruct;

        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            // Rows are read by position, so the list order must match _statAttributes, and the
            // list needs at least as many entries.
            AttributeListDataEntry _rowEntry = (AttributeListDataEntry)_listDataEntries[i];
            ScriptableStatAttribute _scriptableAttribute = GameManager._current._statLogics._statAttributes[i];

            _scriptableAttribute.Project_AttributeCalculation(pStats, _rowEntry._heldAttributeValue, ref _projectionStatStruct);
        }

        pStats.Apply_EquipmentStats(ref _projectionStatStruct);
    }

    public void Apply_AttributePoints()
    {

        if (!Player._mainPlayer) return;

        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        // Both arrays follow _listDataEntries: slot i holds row i's held total and its staged
        // count.
        int[] _attributeValues = new int[_listDataEntries.Count];
        int[] _attributePoints = new int[_listDataEntries.Count];

        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry atbEntries = (AttributeListDataEntry)_listDataEntries[i];
            _attributeValues[i] = atbEntries._heldAttributeValue;
            _attributePoints[i] = atbEntries._pointsPutIn;

            // The apply animation plays only on rows whose held value is above the real value,
            // that is, rows that gained points.
            if (atbEntries._heldAttributeValue > pStats._playerAttributes[atbEntries._dataID]._attributeValue)
            {
                atbEntries._attributeAnimator.SetTrigger("_applyAttribute");
            }

            atbEntries._isApplyingAttributePoints = false;
        }

        // Staging flags are already cleared, so from the next frame the rows show whatever real
        // values PlayerStats then holds.
        pStats.Cmd_ApplyAttributePoints(_attributeValues, _attributePoints);

        _globalApplyingAttributePoints = false;
    }
    #endregion

    #region "Functions."
    /// <summary>
    /// Spawns one attribute row under the scroll content, tags it with the attribute's ID and
    /// registers it, so updates, projection and apply reach it.
    /// </summary>
    public void Create_StatListData(AttributeStruct _attributeStruct)
    {
        GameObject _newListData = Instantiate(_listDataObject_prefab);
        _newListData.transform.SetParent(_cell_ScrollViewContent);
        // Local scale is reset after reparenting, because SetParent keeps world scale and would
        // otherwise carry the parent's scaling into the row.
        _newListData.transform.localScale = Vector3.one;
        _newListData.transform.position = Vector3.zero;

        AttributeListDataEntry _attributeListEntry = _newListData.GetComponent<AttributeListDataEntry>();
        _attributeListEntry._dataID = _attributeStruct._attributeID;
        _listDataEntries.Add(_attributeListEntry);
    }

    #endregion
}
