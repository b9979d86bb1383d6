/*
 * Asset describing one creep type: name, stats, movement, audio, hostility, awareness, combat,
 * drops, and visual and UI settings. CreepSpawner assigns it to every creep it spawns, and
 * CreepLineOfSight and CreepBehavior read from it while the creep runs.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "creep_", menuName = "ScriptableObjects/Entity/Creep", order = 1)]
public class ScriptableCreep : ScriptableObject
{
	[Header("Creep Info")]
	public string _creepName;

	public GameObject _creepObject;

	public StatStruct _creepStatStruct;

	[Header("Movement / Pathfinding")]
	public PathfindingParams _pathfindParams;

	[Header("Audio")]
	public GeneralCreepAudio _generalCreepAudio;

	/// <summary>
	/// Defaults to Neutral. The line-of-sight script aggroes and rolls awareness only when this is
	/// Hostile.
	/// </summary>
	public CreepHostilityCondition _creepHostilityCondition = CreepHostilityCondition.Neutral;

	/// <summary>
	/// Special variants available to this creep type, each described by a SpecialCreepOverride.
	/// </summary>
	public SpecialCreepOverride[] _specialCreepOverrides = new SpecialCreepOverride[0];

	[Header("Creep Stats")]
	public int _creepLevel = 1;

	/// <summary>
	/// _awarenessRadius sets the radius of the awareness sphere and is copied every frame into
	/// CreepLineOfSight.
	/// </summary>
	[Header("Aggro / Threat")]
	[Range(0f, 450f)]
	public float _awarenessRadius = 40.5f;

	/// <summary>
	/// Percent chance per awareness roll, compared against a random value from 0 to 99; 100 always
	/// succeeds.
	/// </summary>
	[Range(1f, 100f)]
	public int _awarenessChance = 1;

	public float _lineOfSightRadius = 25.65f;

	public float _lineOfSightLength = 45.65f;

	[Space]
	[Range(250f, 500f)]
	public float _deAggroThreshold = 250f;

	[Tooltip("The creep will return to it's parent spawner if the creep is too far away from it.")]
	public bool _canDeAggro = true;

	[Header("Combat")]
	public ScriptableCombatElement _combatElement;

	public DamageType _creepDamageType = DamageType.Physical;

	[Range(0f, 256f)]
	public int _basePainStateChance = 20;

	[Range(0f, 85.65f)]
	public float _damageForce;

	public bool _faceTargetWhenHurt = true;

	public bool _immuneToKnockback;

	[Header("Item Drops")]
	public int _medianCurrencyDrop;

	[Tooltip("The randomized range for the median Currency Drop.")]
	[Range(0f, 35f)]
	public int _currencyDropRange = 7;

	[Space]
	public ItemDrop[] _itemDrops = new ItemDrop[0];

	[Header("Rigidbody")]
	public bool _makeKinematicOnDeath;

	public bool _alwaysKinematic;

	[Header("Visual")]
	public float _creepVisualScale = 1f;

	public float _creepHurtCloudScale = 1f;

	[Space]
	public Color _creepBloodColor = Color.red;

	public Color _creepBloodSubColor = new Color(1f, 0f, 1f, 0.45f);

	public Color _creepGibColor = Color.red;

	public Color _creepGibSubColor = new Color(1f, 0f, 1f, 0.45f);

	[Header("UI")]
	public bool _showHealthBar = true;

	public float _healthBarYPosition = 2.5f;

	public Vector3 _healthBarSize = Vector3.one;

	public float _aggroiconYPosition = 6.5f;
}
