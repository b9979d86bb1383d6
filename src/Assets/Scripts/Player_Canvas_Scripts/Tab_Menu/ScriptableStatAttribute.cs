/*
 * Asset for one stat attribute with a per-point StatStruct gain. Project_AttributeCalculation adds
 * that gain, multiplied by the attribute's points, into a running total that the caller passes by
 * ref.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "attribute_", menuName = "ScriptableObjects/Stats/Stat Attribute", order = 1)]
public class ScriptableStatAttribute : ScriptableObject
{
	[Header("Attribute Info")]
	public string _attributeName;

	public Sprite _attributeIcon;

	[Header("Stat Gain Per Point")]
	public StatStruct _attributeStatGain;

	public void Project_AttributeCalculation(PlayerStats _pStats, int _attributeValue, ref StatStruct _statStruct)
	{
		Add_StatStruct(ref _statStruct, _attributeStatGain, _attributeValue);
	}

	/// <summary>
	/// Adds each of the eleven listed fields of _from, times _times, onto _to. For example, an
	/// attack gain of 2 with 5 points raises _to._attack by 10, and zero points leaves it
	/// unchanged.
	/// </summary>
	public static void Add_StatStruct(ref StatStruct _to, StatStruct _from, int _times)
	{
		_to._maxHealth += _from._maxHealth * _times;
		_to._maxMana += _from._maxMana * _times;
		_to._maxStamina += _from._maxStamina * _times;
		_to._experience += _from._experience * _times;
		_to._attack += _from._attack * _times;
		_to._magicAttack += _from._magicAttack * _times;
		_to._criticalRate += _from._criticalRate * _times;
		_to._magicCriticalRate += _from._magicCriticalRate * _times;
		_to._defense += _from._defense * _times;
		_to._magicDefense += _from._magicDefense * _times;
		_to._evasion += _from._evasion * _times;
	}
}
