/*
 * Holds a networked player's level, experience, spendable attribute and skill points and
 * per-attribute values, and derives the player's combined StatStruct from them. Apply_StatStruct
 * starts from the GameManager's base stats, lets each configured attribute project its value onto
 * them, adds equipped item stats, then sets the experience requirement from the level. The server
 * loads a saved profile with Server_ApplyStatsProfile and grants experience with
 * Server_AddExperience. Clients spend attribute points through Cmd_ApplyAttributePoints. The local
 * player writes values back into its profile with Apply_ToStatProfile and mirrors its attributes
 * into the tab menu's stats cell every LateUpdate.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;

public class PlayerStats : NetworkBehaviour
{
    private StatusEntity _statusEntity;
    private PlayerInventory _pInventory;

    [Header("Player Class")]
    public ScriptablePlayerBaseClass _baseClass = null;

    [Header("Player Stats")]
    public StatStruct _statStruct;
    public int _currentLevel = 1;
    public int _currentExp = 0;
    public int _currentAttributePoints = 0;
    public int _attributePointsPerLevel = 3;

    [SyncVar] public int _currentSkillPoints = 0;
    /// <summary>
    /// Mirror SyncVar accessor with dirty bit 1 and no hook; the server code below changes skill
    /// points only through this property, never by assigning the field directly.
    /// </summary>
    public int Network_currentSkillPoints { get => _currentSkillPoints; [param: In] set => GeneratedSyncVarSetter(value, ref _currentSkillPoints, 1UL, null); }

    [Header("Player Attributes")]
    public List<AttributeStruct> _playerAttributes = new List<AttributeStruct>();

    private void Awake()
    {
        _statusEntity = GetComponent<StatusEntity>();
        _pInventory = GetComponent<PlayerInventory>();
    }

    // keeps the local player's attribute entries in the stats cell (the tab menu clears its lists once when it finds the player).
    private void LateUpdate()
    {
        if (!isLocalPlayer || !TabMenu._current || !TabMenu._current._statsCell) return;

        StatsMenuCell _statsCell = TabMenu._current._statsCell;
        // Only a count mismatch triggers a rebuild: after the menu clears its list (0 entries) and
        // the player has 5 attributes, all 5 are re-created once and later frames return here.
        if (_statsCell._listDataEntries.Count == _playerAttributes.Count) return;

        _statsCell.Clear_ListData();
        for (int i = 0; i < _playerAttributes.Count; i++)
        {
            _statsCell.Create_StatListData(_playerAttributes[i]);
        }
    }

    #region Stat Calculation
    public void Apply_StatStruct()
    {
        StatLogics _statLogics = GameManager._current._statLogics;
        StatStruct _newStats = _statLogics._baseStatStruct;

        // Player attribute i is paired with configured attribute i by position, and the loop stops
        // at the shorter of the two lists.
        for (int i = 0; i < _playerAttributes.Count && i < _statLogics._statAttributes.Length; i++)
        {
            _statLogics._statAttributes[i].Project_AttributeCalculation(this, _playerAttributes[i]._attributeValue, ref _newStats);
        }

        Apply_EquipmentStats(ref _newStats);
        // Set last, so attributes and equipment cannot change it; with a base requirement of 100,
        // level 3 needs 100 × 3 = 300 experience.
        _newStats._experience = _statLogics._baseStatStruct._experience * _currentLevel;
        _statStruct = _newStats;
    }

    public void Apply_EquipmentStats(ref StatStruct _statStruct)
    {
        // Expects a PlayerCombat on the same object.
        bool _isUsingAltWeapon = GetComponent<PlayerCombat>()._isUsingAltWeapon;
        // Held items and their scriptable items are read with the same index i, so the two
        // inventory lists must stay aligned.
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            // of the two weapons, only the one in use counts.
            if (_pInventory._heldItems[i]._isEquipped && !(_pInventory._scriptableItems[i] is ScriptableWeapon && _pInventory._heldItems[i]._isAltWeapon != _isUsingAltWeapon))
            {
                ScriptableStatAttribute.Add_StatStruct(ref _statStruct, _pInventory._heldItems[i]._statStruct, 1);
            }
        }
    }
    #endregion

    #region Server
    [Server]
    public void Server_ApplyStatsProfile(PlayerStats_Profile _profile)
    {
        ScriptableStatAttribute[] _statAttributes = GameManager._current._statLogics._statAttributes;

        _currentLevel = _profile._currentLevel;
        _currentExp = _profile._currentExp;
        _currentAttributePoints = _profile._currentAttributePoints;
        Network_currentSkillPoints = _profile._currentSkillPoints;

        // Rebuilt from the configured attribute list, so its length always equals that list's;
        // profile entries that are missing start at 0 and extra ones are dropped, and each ID is
        // the attribute's index.
        _playerAttributes.Clear();
        for (int i = 0; i < _statAttributes.Length; i++)
        {
            _playerAttributes.Add(new AttributeStruct
            {
                _attributeName = _statAttributes[i]._attributeName,
                _attributeID = i,
                _attributeValue = i < _profile._attributes.Length ? _profile._attributes[i]._attributeValue : 0
            });
        }

        // Stats are recomputed before refilling, so health, mana and stamina start at the new
        // maxima.
        Apply_StatStruct();
        _statusEntity._currentHealth = _statStruct._maxHealth;
        _statusEntity._currentMana = _statStruct._maxMana;
        _statusEntity._currentStamina = _statStruct._maxStamina;
    }

    [Server]
    public void Server_AddExperience(int _value)
    {
        int _maxLevel = GameManager._current._statLogics._maxMainLevel;
        // At the cap no experience is added at all.
        if (_currentLevel >= _maxLevel) return;

        _currentExp += _value;

        // Can gain several levels in one call, with the requirement recomputed each time: level 1,
        // base 100, 0 exp, gain 250 → 250 ≥ 100 gives level 2 with 150 left; 150 < 200 stops. The
        // positive-requirement check keeps a zero requirement from looping forever.
        while (_currentLevel < _maxLevel && _statStruct._experience > 0 && _currentExp >= _statStruct._experience)
        {
            _currentExp -= _statStruct._experience;
            _currentLevel++;
            _currentAttributePoints += _attributePointsPerLevel;
            Network_currentSkillPoints = _currentSkillPoints + 1;

            Apply_StatStruct();
            _statusEntity._currentHealth = _statStruct._maxHealth;
            _statusEntity._currentMana = _statStruct._maxMana;
        }

        // Leftover experience is dropped once the cap is reached.
        if (_currentLevel >= _maxLevel) _currentExp = 0;
    }
    #endregion

    #region Commands
    [Command]
    public void Cmd_ApplyAttributePoints(int[] _attributeValues, int[] _pointsPutIn)
    {
        // Summed as long so many large entries cannot wrap around before the comparison with the
        // available points.
        long _totalPoints = 0;
        for (int i = 0; i < _pointsPutIn.Length; i++) _totalPoints += _pointsPutIn[i];

        // points are only put in, never taken out.
        if (_totalPoints > _currentAttributePoints || System.Array.Exists(_pointsPutIn, _points => _points < 0)) return;

        for (int i = 0; i < _pointsPutIn.Length && i < _playerAttributes.Count; i++)
        {
            AttributeStruct _attribute = _playerAttributes[i];
            _attribute._attributeValue += _pointsPutIn[i];
            _playerAttributes[i] = _attribute;
        }

        // The total is at most _currentAttributePoints here, so it fits back into an int.
        _currentAttributePoints -= (int)_totalPoints;
        Apply_StatStruct();
    }
    #endregion

    [ClientCallback]
    public void Apply_ToStatProfile()
    {
        // Only the local player's copy writes into the locally loaded character file.
        if (!isLocalPlayer) return;

        PlayerStats_Profile _profile = ProfileDataManager._current._characterFile._statsProfile;
        _profile._currentLevel = _currentLevel;
        _profile._currentExp = _currentExp;
        _profile._currentAttributePoints = _currentAttributePoints;
        _profile._currentSkillPoints = _currentSkillPoints;
        _profile._attributes = _playerAttributes.ToArray();
    }
}
