using System.Collections.Generic;
using UnityEngine;
using Mirror;
using TMPro;

/// <summary>
/// Applies damage to whatever it touches through trigger enter, trigger stay or particle collision.
/// Only the server instance applies damage and counts hits.
/// </summary>
public class DamageCollider : MonoBehaviour
{
	private PlayerStats _isParentPlayer = null;
	private Creep _isParentCreep = null;

	private PlayerStats _hitPlayer = null;
	private Creep _hitCreep = null;

	[Header("Damage Collider Params")]
	public GameObject _parentObject = null;
	[SerializeField] private bool _isPureDamage = false;
	[SerializeField] private bool _ignoreIFrames = false;

	public ScriptableCombatElement _combatElement;
	[SerializeField] private int _damage;
	private int _damageOutput;

	public DamageType _dmgType;
	public DamageWeight _dmgWeight = DamageWeight.Medium;
	[Range(0, 85.65f)]public float _damageForce = 0;
	[SerializeField] private bool _applyDirectionalForce = false;

	private int _currentHitsApplied = 0;

	[Header("Damage Dampening")]
	[SerializeField] [Range(1, 7)] private int _divideBaseDamage = 1;
	[SerializeField] [Range(0, 7)] private int _damageDampenbase = 0;
	[SerializeField] [Range(0, 14)] private int _damageDampenRange = 0;

	[Header("Applied Condition")]
	public ScriptableCondition[] _scriptableConditions;
	[SerializeField] [Range(0, 100)] public int _chanceToApplyCondition = 0;

	[Header("Collider Disabling")]
	[Tooltip("Int higher than 0 will disable the collider after the amount.")] [Range (0, 25)]public int _hitsToDisable = 0;
	public bool _disableCollider = false;

	//Persistant Damage
	[Header("Persist")]
	public bool _isPersistantDamage = false;
	public float _outputBuffer = 0.5f;
	public List<AttackedPersistantEntity> _pooledBuffers = new List<AttackedPersistantEntity>();

	//Particle Collider
	[Header("Particle Collider")]
	[SerializeField] private ParticleSystem _particleSystem;
	List<ParticleCollisionEvent> _colEvents = new List<ParticleCollisionEvent>();

	private void OnEnable()
	{
		// Re-enabling starts the hit count from zero. It also restores the particle collision
		// settings, which hits below set to 1 and which otherwise stay changed for the whole
		// system.
		_currentHitsApplied = 0;
		_disableCollider = false;

		if (_particleSystem)
		{
			var collision = _particleSystem.collision;
			collision.lifetimeLoss = 0;
			collision.bounce = 0;
		}
	}

	private void Start()
	{
		//reject start if no game manager is present
		if (GameManager._current == null) return;

		//Get potential components of parent object
		if (_parentObject)
		{
			Get_ParentObjectInfo(_parentObject);
		}

		//If there is no combat element in damage collider, use global default element instead.
		if (_combatElement == null)
		{
			_combatElement = GameManager._current._statLogics._defaultCombatElement;
		}

	}

    private void Update()
    {
		Handle_PersistantDamageBuffer();
		// A _hitsToDisable of 0 means never disable. The check runs here rather than at the hit,
		// so several hits in one frame can all land before the flag is set.
		if ((_currentHitsApplied >= _hitsToDisable) && _hitsToDisable > 0) _disableCollider = true;
	}

	private void Handle_PersistantDamageBuffer()
	{
		if (!_isPersistantDamage) return;

		// Walks backwards so RemoveAt does not shift unvisited entries. With _outputBuffer 0.5 and
		// a decay of 0.85 per second, a target can be hit again after about 0.59 s.
		for (int i = _pooledBuffers.Count - 1; i >= 0; i--)
		{
			if (_pooledBuffers[i] != null)
			{
				if (_pooledBuffers[i]._currentOutputBuffer > 0f)
				{
					_pooledBuffers[i]._currentOutputBuffer -= 0.85f * Time.deltaTime;
				}

				if (_pooledBuffers[i]._currentOutputBuffer < 0f)
				{
					_pooledBuffers[i]._currentOutputBuffer = 0f;
					_pooledBuffers.RemoveAt(i);
				}
			}
			else
			{
				_pooledBuffers.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Get stats for player or creep who used this particle collider.
	/// </summary>
	/// <param name="_obj"></param>
	public void Get_ParentObjectInfo(GameObject _obj)
	{
		// The player is looked up on the root, but the creep only on this object itself. A creep's
		// element replaces any serialized one, so Start's default only fills a still-null element.
		if (_obj.transform.root.TryGetComponent(out PlayerStats _foundPlayerStats))
		{
			_isParentPlayer = _foundPlayerStats;
		}

		if (_obj.TryGetComponent(out CreepBehavior _foundCreepBehavior))
		{
			_isParentCreep = _foundCreepBehavior._baseCreep;
			_combatElement = _foundCreepBehavior._scriptCreep._combatElement;
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Persistent colliders ignore enter and rely on stay, so they keep hitting a target once
		// its pool entry expires.
		if (_isPersistantDamage) return;

		Init_DamageCollide(other.gameObject);
	}
	
	private void OnTriggerStay(Collider other)
	{
		if (!_isPersistantDamage) return;

		for (int i = 0; i < _pooledBuffers.Count; i++)
		{
			if (other == _pooledBuffers[i]._entity)
			{
				return;
			}
		}

		Init_DamageCollide(other.gameObject);
	}

	private void OnParticleCollision(GameObject other)
	{
		int collisionEvents = _particleSystem.GetCollisionEvents(other, _colEvents);

		Init_DamageCollide(other);

		if (other.GetComponent<BreakableObject>())
		{
			other.GetComponent<BreakableObject>().Init_TakeHit((gameObject.transform.forward));
			var collision = _particleSystem.collision;
			// These settings apply to the whole particle system, not just the colliding particle,
			// until OnEnable resets them.
			collision.lifetimeLoss = 1;
		}

		if (other.GetComponent<GroundType>())
		{
			var collision = _particleSystem.collision;
			collision.bounce = 1;
		}
	}

	private void Init_DamageCollide(GameObject other)
	{
		//Return if this collider hit its own parent.
		if (other.transform.root == gameObject.transform.root) return;

		//Return if the damage collider has been turned off.
		if (_disableCollider) return;
		// Cleared per hit so the particle and tagging logic in Apply_Damage only sees a creep
		// struck by this call.
		_hitCreep = null;
		
		int _recieverLevel = 0;
		int _recieverDefense = 0;
		int _recieverMagicDefense = 0;
		float _receiverEvasion = 0;

		float _senderCritChance = 0;
		if (_isParentPlayer) _senderCritChance = _isParentPlayer._statStruct._criticalRate;
		// If both parents are set, the creep's crit rate wins.
		if (_isParentCreep) _senderCritChance = _isParentCreep._statStruct._criticalRate;

		//Check if found collision stats had a player stats component.
		if (other.GetComponentInParent<PlayerStats>()) 
		{
			PlayerStats _foundPlayerStats = other.GetComponentInParent<PlayerStats>();
			_recieverLevel = _foundPlayerStats._currentLevel;
			_recieverDefense = _foundPlayerStats._statStruct._defense;
			_recieverMagicDefense = _foundPlayerStats._statStruct._magicDefense;
			_receiverEvasion = _foundPlayerStats._statStruct._evasion;

			//if this collider was created by a creep, DO NOT HIT DEAD OR SPAWNING PLAYERS
			if (_isParentCreep)
			{
				PlayerCondition _hitCondition = _foundPlayerStats.GetComponent<Player>()._currentPlayerCondition;
				if (_hitCondition == PlayerCondition.Dead || _hitCondition == PlayerCondition.Spawning ||
				_isParentCreep._currentCreepCondition == CreepCondition.Dead ||
				_isParentCreep._currentCreepCondition == CreepCondition.Spawning)
				{
					return;
				}
			}

			//If hit player is not in PVP or not active, return because we cannot damage the player.
			if (_isParentPlayer)
			{
				Player _foundPlayer = _foundPlayerStats.GetComponent<Player>();
				if (!(_foundPlayer._currentVersusCondition == VersusCondition.Pvp && _foundPlayer._bufferingStatus == false) ||
					_foundPlayer._currentPlayerCondition != PlayerCondition.Active)
				{
					return;
				}
			}

			//Player stats was hit player
			_hitPlayer = _foundPlayerStats;
        }
        
		//Check if found collision stats had a creep component.
		if (other.GetComponentInParent<Creep>())
		{
			Creep _foundCreepStats = other.GetComponentInParent<Creep>();
			_recieverLevel = _foundCreepStats._creepLevel;
			_recieverDefense = _foundCreepStats._statStruct._defense;
			_recieverMagicDefense = _foundCreepStats._statStruct._magicDefense;
			_receiverEvasion = _foundCreepStats._statStruct._evasion;

			// Evasion is treated as a 0 to 1 chance, so 100 is clamped to 1 and every non-pure hit
			// on a de-aggroed creep is evaded.
			if (_foundCreepStats._isDeAggroed) _receiverEvasion = 100f;

			//Creep stats was hit creep
			_hitCreep = _foundCreepStats;

			if (_foundCreepStats._currentCreepCondition == CreepCondition.Dead || _foundCreepStats._currentCreepCondition == CreepCondition.Spawning)
			{
				return;
			}
			else
			{
				//DON'T HIT OTHER CREEPS
				if(_isParentCreep) return;
			}
		}

		//Check if collider had a take damage type. If so, that collider can take damage.
		if (other.transform.root.TryGetComponent<ITakeDamage>(out var _damageable))
		{
			//Only apply effect if object is server.
			if (other.transform.root.GetComponent<NetworkIdentity>().isServer)
			{
				//Add an entity to the persistant pool if it doesnt exist.
				if (_isPersistantDamage)
				{
					//check if entity already exists in pool.
					for (int i = 0; i < _pooledBuffers.Count; i++)
					{
						// Pool entries are matched by GameObject, so one target is damaged once
						// per buffer period.
						if (_pooledBuffers[i]._entity == other)
						{
							return;
						}
					}

					//add entity to pool.
					AttackedPersistantEntity _new = new AttackedPersistantEntity
					{
						_currentOutputBuffer = _outputBuffer,
						_entity = other
					};
					_pooledBuffers.Add(_new);
				}

				//execute damage output and send all needed information.
				Calculate_Damage(_damageable, _recieverLevel, _recieverDefense, _recieverMagicDefense, _receiverEvasion, _senderCritChance);

				//log how many hits we applied.
				++_currentHitsApplied;
			}

			if (GetComponentInParent<ProjectileObject>())
			{
				GetComponentInParent<ProjectileObject>().Projectile_CollideCallback();
			}
		}
	}

	/// <summary>
	/// Passed by ref so each helper can modify the same copy in place.
	/// </summary>
	private struct AdjustDamageValues
	{
		public DamageCollider _dmgColInstance;
		public int _levelDifference;
		public int _recieverLevel;

		public Vector2 _dmgRange;

		public float _senderCritChance;
		public int _senderAttack;
		public bool _isCriticalHit;

		public float _receiverEvasion;
		public int _recieverDefense;
	}

	/// <summary>
	/// Adjust the damage based on the level difference of the potential takers.
	/// </summary>
	/// <param name="wrapper"></param>
	private void Get_AdjustDifferenceLevel(ref AdjustDamageValues wrapper)
	{
		if (_isParentPlayer)
		{
			// Positive when the receiver outranks the sender. For example, receiver 12 and sender
			// 6 give 6, which collapses the bonus range to (1,1).
			wrapper._levelDifference = wrapper._recieverLevel - _isParentPlayer._currentLevel;
		}

		if (_isParentCreep)
		{
			wrapper._levelDifference = wrapper._recieverLevel - _isParentCreep._creepLevel;
		}

		//If target is 5 levels or higher of reciever, damage range drops to a minimum.
		if (wrapper._levelDifference >= 5)
		{
			wrapper._dmgRange = new Vector2(1, 1);
		}
	}

	/// <summary>
	/// Determine if critical rate has been met.
	/// </summary>
	/// <param name="wrapper"></param>
	private void Get_CriticalRateRoll(ref AdjustDamageValues wrapper)
	{
		// Crit chance is a 0 to 1 fraction: 0.2 crits on about one roll in five. A crit doubles
		// attack.
		if (wrapper._senderCritChance <= 0) return;

		float _random = Random.Range(0f, 1.0f);

		if (_random > wrapper._senderCritChance) return;

		float _result = (wrapper._senderAttack * 2);
		wrapper._senderAttack = (int)_result;
		wrapper._isCriticalHit = true;
	}

	/// <summary>
	/// Determine if evasion rate has been met.
	/// </summary>
	/// <param name="wrapper"></param>
	private void Get_EvasiveRateRoll(ref AdjustDamageValues wrapper)
	{
		if(wrapper._receiverEvasion <= 0)
		{
			return;
		}

		// Rolled before the level modifiers, which only shift the threshold it is compared
		// against.
		float _random = Random.Range(0f, 1f);

		//if recipient is higher level, better chance to evade.
		if (wrapper._levelDifference >= 5)
		{
			if (wrapper._receiverEvasion < 1f)
			{
				// Only raised while below 1. For example, 0.9 becomes 1.15 and is then capped at
				// 1.
				wrapper._receiverEvasion += 0.25f;
			}
		}

		//if damage collider is higher level as reciever, better chance to be hit
		if (wrapper._levelDifference <= -5 && wrapper._recieverDefense > 0)
		{
			wrapper._receiverEvasion -= 0.25f;
		}

		//cap values
		if (wrapper._receiverEvasion > 1f)
		{
			wrapper._receiverEvasion = 1f;
		}
		if (wrapper._receiverEvasion < 0f)
		{
			wrapper._receiverEvasion = 0f;
		}

		//determine if attack was evaded
		if (_random <= wrapper._receiverEvasion)
		{
			// Zeroes the shared field after the minimum-of-1 floors, so an evaded hit still sends
			// a struct carrying 0 damage.
			_damageOutput = 0;
			wrapper._isCriticalHit = false;
		}
	}

	/// <summary>
	/// Calculate damage that is delt to a reciever and add or setback any buffs based on current conditions. 
	/// </summary>
	/// <param name="_damageable"></param>
	/// <param name="_recieverLevel"></param>
	/// <param name="_recieverDefense"></param>
	private void Calculate_Damage(ITakeDamage _damageable, int _recieverLevel, int _recieverDefense, int _recieverMagicDefense, float _receiverEvasion, float _senderCritChance)
	{
		//Assign values to wrapper
		AdjustDamageValues wrapper;
		wrapper._dmgColInstance = this;
		wrapper._recieverLevel = _recieverLevel;
		wrapper._senderCritChance = _senderCritChance;
		wrapper._receiverEvasion = _receiverEvasion;
		wrapper._recieverDefense = _recieverDefense;

		if (_isPureDamage)
		{
			//this damage type must have its base changed or max hp modified to measure correctly
			//simulating damage of this type without calculations, output is simply the damage applied to this collider
			_damageOutput = _damage;
			// Pure damage skips level, crit, defense, dividing, dampening and evasion entirely.
			Apply_Damage(_damageable, _damageOutput, false, _combatElement);
		}
		else
		{
			wrapper._dmgRange = new Vector2(1, 5);
			wrapper._senderAttack = _damage;
			// Stays 1 when there is no parent, so neither 5-level rule applies.
			wrapper._levelDifference = 1;
			wrapper._isCriticalHit = false;

            _damageOutput = 1;
			
			// Runs before the weapon lookup, so an equipped weapon's range replaces the (1,1)
			// clamp set for high-level targets.
			Get_AdjustDifferenceLevel(ref wrapper);

            //Get parents base attack for physical attack output.
            if (_isParentPlayer)
            {
                switch (_dmgType)
                {
                    case DamageType.Physical:
                        wrapper._senderAttack = _isParentPlayer._statStruct._attack;
                        break;
                    case DamageType.Magical:
                        wrapper._senderAttack = _isParentPlayer._statStruct._magicAttack;
                        break;

                }

                if(_isParentPlayer.GetComponent<PlayerCombat>()._equippedWeapon)
				{
					var _plyComb = _isParentPlayer.GetComponent<PlayerCombat>();
					wrapper._dmgRange = _plyComb._equippedWeapon._damageRange;
				}

                wrapper._senderCritChance = _isParentPlayer._statStruct._criticalRate;
            }

            if (_isParentCreep)
            {
				switch (_dmgType)
				{
					case DamageType.Physical:
						wrapper._senderAttack = _isParentCreep._statStruct._attack;
						break;
					case DamageType.Magical:
						wrapper._senderAttack = _isParentCreep._statStruct._magicAttack;
						break;

				}
			}

            Get_CriticalRateRoll(ref wrapper);
			
			float _defenseDampen = GameManager._current._statLogics._defenseDampen;
			float _magicDefenseDampen = GameManager._current._statLogics._magicDefenseDampen;

			if (wrapper._isCriticalHit)
			{
				_defenseDampen = GameManager._current._statLogics._critDefenseDampen;
				_magicDefenseDampen = GameManager._current._statLogics._critMagicDefenseDampen;
			}


			switch (_dmgType)
			{
				case DamageType.Physical:
					if (wrapper._recieverDefense > 0)
					{
						// Integer math: attack 20, defense 10, dampen 1.5 gives 400 / 45 = 8. The
						// dampen values must keep the truncated divisor at 1 or more, or this
						// divides by zero.
						_damageOutput = wrapper._senderAttack * wrapper._senderAttack / (int)((wrapper._senderAttack + wrapper._recieverDefense) * _defenseDampen);
					}
					else
					{
						_damageOutput = wrapper._senderAttack;
					}

					// Integer Random.Range excludes its maximum, hence the +1. Range (1,5) adds 1
					// to 5.
					_damageOutput += Random.Range((int)wrapper._dmgRange.x, (int)wrapper._dmgRange.y + 1);
					break;

				case DamageType.Magical:
					// Magic scales this collider's _damage by the sender's magic attack and gets
					// no range roll. For example, 10 * 30 * 0.132 = 39.6, which truncates to 39.
					wrapper._senderAttack = (int)(_damage * wrapper._senderAttack * 0.132f);

					if (_recieverMagicDefense > 0)
					{
						_damageOutput = wrapper._senderAttack * wrapper._senderAttack / (int)((wrapper._senderAttack + _recieverMagicDefense) * _magicDefenseDampen);
					}
					else
					{
						_damageOutput = wrapper._senderAttack;
					}					
					break;
			}

			//Simple math check for negetive damage values.
			if (_damageOutput <= 0)
			{
				_damageOutput = 1;
			}

			// Integer division can drop a floored 1 back to 0. The second floor below raises it
			// again.
			_damageOutput /= _divideBaseDamage;

            //Adjust damage based off upfront damage dampening values if current hit count is ABOVE 0.
            //The reason damage dampenning does not affect the first hit is to ensure an output damage 
            //greater than 1.
            if (_currentHitsApplied > 0 && _damageDampenbase > 0)
            {
                // Inclusive range through the +1: base 2 and range 3 subtract 2 to 5 on every hit
                // after the first.
                _damageOutput -= Random.Range(_damageDampenbase, _damageDampenbase + _damageDampenRange + 1);
            }

            //Sanity check our damage output after the damge dampening. Can never be below 1!
            if (_damageOutput <= 0)
            {
                _damageOutput = 1;
            }

            Get_EvasiveRateRoll(ref wrapper);

			Apply_Damage(_damageable, _damageOutput, wrapper._isCriticalHit, _combatElement);
		}
	}
	
	private void Apply_Damage(ITakeDamage _damageable, int _damageValue, bool _isCriticalHit, ScriptableCombatElement _combatElement)
	{
		if (_damageable == null) return;		

		Vector3 _senderDir = Vector3.zero;
		if (_applyDirectionalForce)
		{
			// _parentObject must be set whenever directional force is enabled.
			_senderDir = _parentObject.transform.forward;
		}

		NetworkIdentity _sender = null;

		//Assign creep colliders a sender
		if (_isParentCreep)
		{
			_sender = _isParentCreep.GetComponent<NetworkIdentity>();

			// Overwrites the serialized _damageForce, so a creep-owned collider keeps the creep's
			// value for later hits too.
			if (_isParentCreep._isSpecialCreep) _damageForce = _isParentCreep._scriptCreep._specialCreepOverrides[_isParentCreep._specialCreepIndex]._specialCreepDamageForce;
			else _damageForce = _isParentCreep._scriptCreep._damageForce;
		}

		//Assign player colliders a sender
		if (_isParentPlayer)
		{
			_sender = _isParentPlayer.GetComponent<NetworkIdentity>();
		}

		//pack our damage for sending
		DamageStruct _damgeStruct = new DamageStruct
		{
			_netObj = _sender,
			_damageValue = _damageValue,
			_damageElement = _combatElement,
			_damageWeight = _dmgWeight,
			_appliedForce = _damageForce,
			_ignoreIFrames = _ignoreIFrames,
			_isCriticalHit = _isCriticalHit,
			_dir = _senderDir
		};

		//modify particle collider
		if (_hitCreep)
		{
			if (_particleSystem)
			{
				var collision = _particleSystem.collision;
				collision.lifetimeLoss = 1;
			}

			// The first player to hit an untagged, aggroed creep claims it. _hitCreep is cleared
			// only when a tag is set.
			if (_hitCreep._playerTagged == null)
			{
				if (_isParentPlayer && !(_hitCreep._isDeAggroed))
				{
					_hitCreep._playerTagged = _isParentPlayer.GetComponent<Player>();
					_hitCreep = null;
				}
			}
		}

		_damageable.TakeDamage(_damgeStruct);
	}
}

[System.Serializable] public class DelaySpawn
{
    [Header("Delay Spawn")]
    public float _timeDelay = 1.0f;
    public GameObject _objectToSpawn = null;
}

[System.Serializable]
public class GameSessionContainer
{
    public NetworkIdentity[] _networkObjects;
    public GameObject[] _environmentObjects;
}
