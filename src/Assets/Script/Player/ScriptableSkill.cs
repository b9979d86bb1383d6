/*
 * Defines a skill asset with per-rank costs and effects, and applies one rank to a caster.
 * Init_SkillInput hands the skill to the caster's casting component. Init_SkillBehavior then runs
 * only on the server: it spends mana, heals up to max health, spawns any pooled output object at
 * the caster, and sends the caster's player to another scene when a transport scene is set.
 */
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ScriptableSkillRank
{
	public int _manaCost;

	public float _castTime;

	public float _coolDown;

	[Header("Rank Effect")]
	public int _healAmount;

	public GameObject _skillObjectOutput;
}

[CreateAssetMenu(fileName = "skill_", menuName = "ScriptableObjects/Skill/Skill", order = 1)]
public class ScriptableSkill : ScriptableObject
{
	[Header("Skill Info")]
	public string _skillName;

	public Sprite _skillIcon;

	public ScriptableSkillRank[] _skillRanks = new ScriptableSkillRank[0];

	[Header("Casting Conditions")]
	public bool _requireTarget;

	public bool _putawayWeapon;

	public bool _strafeDirection;

	public float _movementAnimSpeed;

	public float _movementSpeedDecrease;

	[Header("Cast Effect")]
	public bool _useGlyphEffect;

	public CastEffectCollection _castEffectCollection;

	[Header("Transport")]
	public string _transportScene;

	public string _transportSpawnTag;

	public void Init_SkillInput(StatusEntity _caster, int _rank)
	{
		// the server starts the caster's channel with this skill.
		_caster.GetComponent<PlayerCasting>().Cast_Skill(this);
	}

	public void Init_SkillBehavior(StatusEntity _caster, int _rank)
	{
		if (!NetworkServer.active) return;

		// _rank indexes _skillRanks directly, 0-based, so it must lie inside the array.
		ScriptableSkillRank _skillRank = _skillRanks[_rank];

		_caster._currentMana -= _skillRank._manaCost;

		if (_skillRank._healAmount > 0)
		{
			PlayerStats _pStats = _caster.GetComponent<PlayerStats>();
			_caster._currentHealth += _skillRank._healAmount;

			// The cap needs PlayerStats: with 90 health, a heal of 25 and max 100, the result is
			// 100.
			if (_pStats && _caster._currentHealth > _pStats._statStruct._maxHealth)
				_caster._currentHealth = _pStats._statStruct._maxHealth;
		}

		if (_skillRank._skillObjectOutput)
		{
			GameObject _skillObj = PoolManager._current.RequestObject(_skillRank._skillObjectOutput.name, 0f);
			// The pooled object is moved into the caster's scene so that it lives beside the
			// caster in that loaded scene.
			SceneManager.MoveGameObjectToScene(_skillObj, _caster.gameObject.scene);
			_skillObj.transform.SetPositionAndRotation(_caster.transform.position, _caster.transform.rotation);

			ProjectileObject _projectileObj = _skillObj.GetComponent<ProjectileObject>();
			if (_projectileObj) _projectileObj._parentTransform = _caster.transform;

			DamageCollider _dmgCollider = _skillObj.GetComponentInChildren<DamageCollider>();
			if (_dmgCollider)
			{
				_dmgCollider._parentObject = _caster.gameObject;
				_dmgCollider.Get_ParentObjectInfo(_caster.gameObject);
			}
		}

		if (!string.IsNullOrEmpty(_transportScene))
		{
			Player _player = _caster.GetComponent<Player>();
			// The caster needs a Player component here, because its client connection selects who
			// is moved.
			AtlyssNetworkManager._current._mapInstanceManager.Init_SendPeer_ToScene(_player.connectionToClient, _player.gameObject.scene.path, _transportScene, _transportSpawnTag);
		}
	}
}
