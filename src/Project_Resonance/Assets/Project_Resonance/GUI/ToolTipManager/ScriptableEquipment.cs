/*
 * Base equipment asset that adds rarity, level and attribute requirements, stats and conditions;
 * its constructor sets the equipment flag on each instance.
 */
using UnityEngine;

public class ScriptableEquipment : ScriptableItem
{
	[Header("Equipment")]
	public ItemRarity _itemRarity;

	public int _levelRequirement;

	public EquipAttributeRequirement[] _attributeRequirements = new EquipAttributeRequirement[0];

	public StatStruct _statArray;

	public ScriptableCondition[] _equipConditions = new ScriptableCondition[0];

	public ScriptableEquipment() => _isEquipmentItem = true;
}
