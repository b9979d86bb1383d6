/*
 * Serializable special-variant profile stored in ScriptableCreep._specialCreepOverrides. It
 * carries its own name, stats, level addition, combat element, skills and conditions, currency and
 * item drops, scale, color adjustment, blood and gib colors, and audio pitch. Most of these mirror
 * ScriptableCreep fields under special names.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

[Serializable]
public class SpecialCreepOverride
{
	public string _specialCreepName;

	public StatStruct _specialCreepStatStruct;

	[Range(0f, 100f)]
	public int _specialCreepOverrideChance;

	[Tooltip("Only have one kind of this specialized creep spawned within a creep spawner pool.")]
	public bool _isAbstract = true;

	[Header("Standard Params")]
	[Range(0f, 10f)]
	public int _specialCreepLevelAddition = 2;

	/// <summary>
	/// Same 0 to 85.65 range as the base creep's _damageForce.
	/// </summary>
	[Range(0f, 85.65f)]
	public float _specialCreepDamageForce;

	/// <summary>
	/// Same 0 to 256 range as the base creep's _basePainStateChance.
	/// </summary>
	[Space]
	[Range(0f, 256f)]
	public int _specialCreepPainStateChance = 20;

	public bool _specialCreepImmuneToKnockback;

	[Space]
	public ScriptableCombatElement _specialCreepCombatElement;

	public ScriptableSkill[] _specialCreepSkills = new ScriptableSkill[0];

	public ScriptableCondition[] _specialCreepConditions = new ScriptableCondition[0];

	[Header("Special Creep Item Drops")]
	public int _medianCurrencyDrop;

	[Tooltip("The randomized range for the median Currency Drop.")]
	[Range(0f, 35f)]
	public int _currencyDropRange = 7;

	[Space]
	public ItemDrop[] _itemDrops = new ItemDrop[0];

	[Header("Visual / Audio")]
	public float _specialCreepVisualScale = 1.5f;

	/// <summary>
	/// The default profile sets hue, contrast and saturation to 1 and brightness to 0.
	/// </summary>
	public ColorAdjustShader_Profile _specialCreepColorAdjust = new ColorAdjustShader_Profile
	{
		_hue = 1f,
		_brightness = 0f,
		_contrast = 1f,
		_saturation = 1f
	};

	public bool _useEliteCreepProjection;

	[Space]
	public Color _specialCreepBloodColor = Color.red;

	public Color _specialCreepBloodSubColor = new Color(1f, 0f, 1f, 0.45f);

	public Color _specialCreepGibColor = Color.red;

	public Color _specialCreepGibSubColor = new Color(1f, 0f, 1f, 0.45f);

	[Space]
	[Range(-3f, 3f)]
	public float _specialCreepDynamicAudioPitch = 1f;
}
