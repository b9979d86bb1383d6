/*
 * Fills an equipment tooltip from two sources. The equipment asset in _scriptEquip supplies the
 * name, icon, rarity, requirements, type and equip conditions. The per-item _itemData supplies the
 * attack, magic attack and defense numbers. Update runs the base tooltip update and then
 * Apply_EquipStats, so the panel is rebuilt every frame and tracks the main player's current
 * level, attributes and equipped gear. Clearing _scriptEquip, as Disable_ToolTip does, makes the
 * next refresh hide the tooltip and stop early, so both fields must be assigned before the tooltip
 * updates.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class EquipToolTip : TooltipElement
{
    /// <summary>
    /// Asset describing the hovered item; a null or destroyed reference makes the next refresh hide
    /// the tooltip.
    /// </summary>
    [HeaderAttribute("Equip ToolTip")] public ScriptableEquipment _scriptEquip = null;
    /// <summary>
    /// Instance data whose stat struct provides the bonus lines; it is read without a null check,
    /// so it must be set whenever _scriptEquip is.
    /// </summary>
    public ItemData _itemData = null;
    [SerializeField] Image _equipIconBackground = null;
    [SerializeField] Text _equipToolTipType = null;
    [SerializeField] Text _equipLevelRequirement = null;
    [SerializeField] Text[] _equipClassRequirement = null;
    /// <summary>
    /// One text slot per attribute requirement, filled by index; it must be at least as long as any
    /// shown item's requirement list.
    /// </summary>
    [SerializeField] Text[] _equipAttributeRequirement = null;
    [SerializeField] Text _equipStatsDisplay = null;
    [SerializeField] Text _equipConditionListing = null;

    public override void Update()
    {
        base.Update();
        Apply_EquipStats();
    }

    public override void Disable_ToolTip()
    {
        base.Disable_ToolTip();
        // Cleared after the base hide so the following Apply_EquipStats sees no item and returns
        // early.
        _scriptEquip = null;
    }

    public void Apply_EquipStats()
    {
        // Unity's object comparison treats a destroyed asset like null, so either case hides the
        // tooltip before any player component is read.
        if (_scriptEquip == false)
        {
            //Deactivate tooltip
            Disable_ToolTip();

            return;
        }

        // Assumes the main player exists and carries these three components; they are looked up
        // again on every refresh.
        PlayerEquipment _playerEquipment = Player._mainPlayer.GetComponent<PlayerEquipment>();
        PlayerCombat _playerCombat = Player._mainPlayer.GetComponent<PlayerCombat>();
        PlayerStats _playerStats = Player._mainPlayer.GetComponent<PlayerStats>();
        EquipData _equipData = null;

        //icon
        _toolTipName.text = _scriptEquip._itemName;
        // Shows the rarity enum name in brackets, e.g. Rare becomes "[Rare]".
        _toolTipSubName.text = string.Format("[{0}]", _scriptEquip._itemRarity);
        _toolTipIcon.sprite = _scriptEquip._itemIcon;

        //level requirement
        _equipLevelRequirement.text = string.Format("Lvl Req: {0}", _scriptEquip._levelRequirement);
        // Red marks a level the player has not reached: a requirement of 10 is red at level 9 and
        // white at level 10.
        if (_playerStats._currentLevel < _scriptEquip._levelRequirement)
        {
            _equipLevelRequirement.color = Color.red;
        }
        else
        {
            _equipLevelRequirement.color = Color.white;
        }

        //description
        if(string.IsNullOrEmpty(_scriptEquip._itemDescription))
        {
            _toolTipDescription.gameObject.SetActive(false);
        }
        else
        {
            _toolTipDescription.gameObject.SetActive(true);
            _toolTipDescription.text = _scriptEquip._itemDescription;
        }

        //attribute requirements
        if (_scriptEquip._attributeRequirements.Length > 0)
        {
            for (int i = 0; i < _scriptEquip._attributeRequirements.Length; i++)
            {
                // Starts from a default value, so a requirement for an attribute the player lacks
                // is compared against that default.
                AttributeStruct _playerAttribute = new AttributeStruct();
                for (int o = 0; o < _playerStats._playerAttributes.Count; o++)
                {
                    // Matches by attribute name; if several entries share the name, the last one
                    // found wins.
                    if (_playerStats._playerAttributes[o]._attributeName == _scriptEquip._attributeRequirements[i]._scriptAttribute._attributeName)
                    {
                        _playerAttribute = _playerStats._playerAttributes[o];
                    }
                }

                // Example: 10 required against a player value of 8 renders "<color=red>10
                // Strength</color>" as rich text, while a player value of 10 or more renders it
                // plain.
                if (_scriptEquip._attributeRequirements[i]._requiredAttributePoints > _playerAttribute._attributeValue)
                {
                    _equipAttributeRequirement[i].text = string.Format("<color=red>{0} {1}</color> \n", _scriptEquip._attributeRequirements[i]._requiredAttributePoints, _scriptEquip._attributeRequirements[i]._scriptAttribute._attributeName);
                }
                else
                {
                    _equipAttributeRequirement[i].text = string.Format("{0} {1} \n", _scriptEquip._attributeRequirements[i]._requiredAttributePoints, _scriptEquip._attributeRequirements[i]._scriptAttribute._attributeName);
                }
            }

            //clear the slots past this item's requirements, as an item without any does
            for (int o = _scriptEquip._attributeRequirements.Length; o < _equipAttributeRequirement.Length; o++)
            {
                _equipAttributeRequirement[o].text = "0";
            }
        }
        else
        {
            for (int o = 0; o < _equipAttributeRequirement.Length; o++)
            {
                _equipAttributeRequirement[o].text = "0";
            }
        }

        //Color to indicate rarity
        if(_scriptEquip._itemRarity == ItemRarity.Trash)
        {
            // Each rarity branch overwrites the name, subname and icon background colors; a rarity
            // outside these four keeps the colors left by the previous item.
            _toolTipName.color = Color.gray;
            _toolTipSubName.color = Color.gray;
            _equipIconBackground.color = Color.gray;
        }
        if(_scriptEquip._itemRarity == ItemRarity.Common)
        {
            _toolTipName.color = Color.white;
            _toolTipSubName.color = Color.white;
            _equipIconBackground.color = Color.white;
        }
        if(_scriptEquip._itemRarity == ItemRarity.Rare)
        {
            _toolTipName.color = Color.green;
            _toolTipSubName.color = Color.green;
            _equipIconBackground.color = Color.green;
        }
        if(_scriptEquip._itemRarity == ItemRarity.Exotic)
        {
            _toolTipName.color = Color.magenta;
            _toolTipSubName.color = Color.magenta;
            _equipIconBackground.color = Color.magenta;
        }

        //Find equip on player
        EquipData _foundHelm = null, _foundChest = null, _foundLeg = null, _foundCape = null, _foundRing = null, _foundShield = null;
        // Collects the player's equipped item for each slot tag; if two entries share a tag, the
        // later one is kept.
        for (int i = 0; i < _playerEquipment._equips.Length; i++)
        {
            if (_playerEquipment._equips[i]._equipTag == "Helm")
            {
                _foundHelm = _playerEquipment._equips[i];
            }
            if (_playerEquipment._equips[i]._equipTag == "Chest")
            {
                _foundChest = _playerEquipment._equips[i];
            }
            if (_playerEquipment._equips[i]._equipTag == "Leggings")
            {
                _foundLeg = _playerEquipment._equips[i];
            }
            if (_playerEquipment._equips[i]._equipTag == "Cape")
            {
                _foundCape = _playerEquipment._equips[i];
            }
            if (_playerEquipment._equips[i]._equipTag == "Ring")
            {
                _foundRing = _playerEquipment._equips[i];
            }
            if (_playerEquipment._equips[i]._equipTag == "Shield")
            {
                _foundShield = _playerEquipment._equips[i];
            }
        }

        // Both texts are reset here because this runs every frame, and the += appends below would
        // otherwise keep growing.
        _equipToolTipType.text = "Type: ";
        _equipStatsDisplay.text = string.Empty;
        // Exact type comparison: a subclass of these asset types matches no branch, and the label
        // stays "Type: ".
        if (_scriptEquip.GetType() == typeof(ScriptableHelm))
        {
            _equipToolTipType.text += "Helm";
            _equipData = _foundHelm;
        }
        if (_scriptEquip.GetType() == typeof(ScriptableChestpiece))
        {
            _equipToolTipType.text += "Chestpiece";
            _equipData = _foundChest;
        }
        if (_scriptEquip.GetType() == typeof(ScriptableLeggings))
        {
            _equipToolTipType.text += "Leggings";
            _equipData = _foundLeg;
        }
        if (_scriptEquip.GetType() == typeof(ScriptableCape))
        {
            _equipToolTipType.text += "Cape";
            _equipData = _foundCape;
        }
        if (_scriptEquip.GetType() == typeof(ScriptableRing))
        {
            _equipToolTipType.text += "Ring";
            _equipData = _foundRing;
        }
        if(_scriptEquip.GetType() == typeof(ScriptableWeapon))
        {
            ScriptableWeapon _scriptWeapon = (ScriptableWeapon)_scriptEquip;
            _equipToolTipType.text += _scriptWeapon.weaponType._weaponTypeName;
            // The element name is added only when the weapon has an element; the damage shows as
            // the range, e.g. "5 - 9".
            if (_scriptWeapon._combatElement)
            {
                _equipStatsDisplay.text += string.Format("{0} - {1}  {2} {3} Damage \n", _scriptWeapon._damageRange.x, _scriptWeapon._damageRange.y, _scriptWeapon.weaponType._combatType, _scriptWeapon._combatElement._elementName);
            }
            else
            {
                _equipStatsDisplay.text += string.Format("{0} - {1} {2} Damage \n", _scriptWeapon._damageRange.x, _scriptWeapon._damageRange.y, _scriptWeapon.weaponType._combatType);
            }

            // The weapon slot comes from combat state instead of the tag scan, picking the
            // alternate weapon while it is in use.
            if(_playerCombat._isUsingAltWeapon)
            {
                _equipData = _playerCombat._foundAltWeaponEquip;
            }
            else
            {
                _equipData = _playerCombat._foundWeaponEquip;
            }
        }
        if (_scriptEquip.GetType() == typeof(ScriptableShield))
        {
            _equipToolTipType.text += "Shield";
            _equipData = _foundShield;
        }

        // Bonus lines come from the item instance, not the asset, and zero or negative stats are
        // left out.
        if (_itemData._statStruct._attack > 0)
        {
            _equipStatsDisplay.text += string.Format("<color=lime>{0} Attack</color> \n", _itemData._statStruct._attack);
        }
        if (_itemData._statStruct._magicAttack > 0)
        {
            _equipStatsDisplay.text += string.Format("<color=lime>{0} Magic Attack</color> \n", _itemData._statStruct._magicAttack);
        }
        if (_itemData._statStruct._defense > 0)
        {
            _equipStatsDisplay.text += string.Format("<color=lime>{0} Defense</color> \n", _itemData._statStruct._defense);
        }

        // With no conditions the listing object is hidden entirely rather than shown empty.
        if(_scriptEquip._equipConditions.Length > 0)
        {
            _equipConditionListing.gameObject.SetActive(true);
            _equipConditionListing.text = "On Equip Conditions: \n";
            for(int i = 0; i < _scriptEquip._equipConditions.Length; i++)
            {
                _equipConditionListing.text += _scriptEquip._equipConditions[i]._conditionName + " - " + _scriptEquip._equipConditions[i]._conditionDescription;

                // A newline goes only between entries, so the last condition has no trailing line
                // break.
                if(i < _scriptEquip._equipConditions.Length - 1)
                {
                    _equipConditionListing.text += "\n";
                }
            }
        }
        else
        {
            _equipConditionListing.gameObject.SetActive(false);
        }
    }
}
