/*
 * Serializable game-wide settings reached through GameManager: the level cap, base stats and
 * attribute list that PlayerStats reads, class and skill defaults, combat dampening factors, the
 * currency name and armor dyes.
 */
using UnityEngine;

[System.Serializable]
public class StatLogics
{
	[Header("Leveling")]
	public int _maxMainLevel = 30;

	public StatStruct _baseStatStruct;

	/// <summary>
	/// Order matters: PlayerStats pairs its attribute i with entry i, and a loaded attribute's ID
	/// is its index here.
	/// </summary>
	public ScriptableStatAttribute[] _statAttributes = new ScriptableStatAttribute[0];

	[Header("Classes / Skills")]
	public string _emptyClassName = "Freelancer";

	public ScriptableSkill[] _freelancerGeneralSkills = new ScriptableSkill[0];

	public float _skillGlobalCooldown = 0.25f;

	[Header("Combat")]
	public ScriptableCombatElement _defaultCombatElement;

	public float _defenseDampen = 1f;

	public float _magicDefenseDampen = 1f;

	public float _critDefenseDampen = 0.5f;

	public float _critMagicDefenseDampen = 0.5f;

	[Header("Items")]
	public string _currencyName = "Crowns";

	public ScriptableArmorDye _defaultArmorDye;

	public ScriptableArmorDye[] _armorDyes = new ScriptableArmorDye[0];
}
