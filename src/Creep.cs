/*
 * Runs a networked enemy's life on the server and mirrors it to clients. When the server starts
 * it, the creep builds its model from its ScriptableCreep once, rolls for a special variant,
 * resets its stats and aggro state, and becomes Active. Update then drops targets that became
 * invalid and leashes the creep to its spawner. Hurt, death and loot run on the server. Sounds,
 * animations and the aggro icon reach clients through RPCs and through the hooks of the condition
 * and target sync vars.
 */
using System;
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;

public class Creep : NetworkBehaviour
{
	private void Awake()
	{
		this._statusEntity = base.GetComponent<StatusEntity>();
		this._creepRB = base.GetComponent<Rigidbody>();
		this._pathFindCtrl = base.GetComponent<RaycastPathFinder>();
	}

	public override void OnStartServer()
	{
		base.OnStartServer();
		this.BaseCreep_OnSpawn();
	}

	[Server]
	public void BaseCreep_OnSpawn()
	{
		// Spawning comes first, so Update and Server_OnHurt ignore the creep until the reset below
		// ends with Active.
		this.Network_currentCreepCondition = CreepCondition.Spawning;
		// The model is created only on the first spawn and reused on respawns; the condition hook
		// shows it again once the condition leaves Dead.
		if (!this._creepObject)
		{
			this._creepObject = UnityEngine.Object.Instantiate<GameObject>(this._scriptCreep._creepObject, base.transform);
			this._creepBehavior = this._creepObject.GetComponent<CreepBehavior>();
			this._creepAnim = this._creepObject.GetComponentInChildren<Animator>();
			this._attackColliders = this._creepObject.GetComponentsInChildren<DamageCollider>(true);
			this.Disable_AttackColliders();
		}
		this._creepDisplayName = this._scriptCreep._creepName;
		this._creepLevel = this._scriptCreep._creepLevel;
		this._statStruct = this._scriptCreep._creepStatStruct;
		this._combatElement = this._scriptCreep._combatElement;
		float visualScale = this._scriptCreep._creepVisualScale;
		this._isSpecialCreep = false;
		if (!this._suppressSpecialCreepOverride)
		{
			// Overrides are tried in order and the first passing roll wins; Random.Range(0, 100)
			// gives 0 to 99, so a chance of 10 passes 10 rolls in 100, 0 never passes and 100
			// always does.
			for (int i = 0; i < this._scriptCreep._specialCreepOverrides.Length; i++)
			{
				SpecialCreepOverride specialCreepOverride = this._scriptCreep._specialCreepOverrides[i];
				if (UnityEngine.Random.Range(0, 100) < specialCreepOverride._specialCreepOverrideChance)
				{
					this._isSpecialCreep = true;
					this._specialCreepIndex = i;
					this._creepDisplayName = specialCreepOverride._specialCreepName;
					// Level is added to the base level, while the stats replace the base stats
					// outright; the element is replaced only when the override sets one.
					this._creepLevel += specialCreepOverride._specialCreepLevelAddition;
					this._statStruct = specialCreepOverride._specialCreepStatStruct;
					if (specialCreepOverride._specialCreepCombatElement)
					{
						this._combatElement = specialCreepOverride._specialCreepCombatElement;
					}
					visualScale = specialCreepOverride._specialCreepVisualScale;
					break;
				}
			}
		}
		// Scale is set on every spawn, so a special creep's size does not carry over into a normal
		// respawn.
		this._creepObject.transform.localScale = Vector3.one * visualScale;
		this._statusEntity._currentHealth = this._statStruct._maxHealth;
		this._statusEntity._currentMana = this._statStruct._maxMana;
		this._statusEntity._currentStamina = this._statStruct._maxStamina;
		this._playerTagged = null;
		this._isDeAggroed = false;
		this.Network_aggroedNetObj = null;
		this._creepRB.velocity = Vector3.zero;
		this._creepSubCollider.enabled = true;
		this.Network_currentCreepCondition = CreepCondition.Active;
		this._creepBehavior.Behavior_OnSpawn();
	}

	private void Update()
	{
		if (!base.isServer || this._currentCreepCondition != CreepCondition.Active)
		{
			return;
		}
		if (this._aggroedNetObj)
		{
			Player aggroedPlayer = this._aggroedNetObj.GetComponent<Player>();
			// The target is dropped when it is inactive, in another scene, or a player whose
			// condition is not Active.
			if (!this._aggroedNetObj.gameObject.activeInHierarchy || this._aggroedNetObj.gameObject.scene != base.gameObject.scene || (aggroedPlayer && aggroedPlayer._currentPlayerCondition != PlayerCondition.Active))
			{
				this.Network_aggroedNetObj = null;
			}
		}
		if (!this._parentCreepSpawner || !this._scriptCreep._canDeAggro)
		{
			return;
		}
		Vector3 toSpawner = this._parentCreepSpawner.transform.position - base.transform.position;
		toSpawner.y = 0f;
		// Leash with hysteresis: measured flat on the ground, the creep de-aggroes past
		// _deAggroThreshold and may aggro again only once back within the wandering radius. For
		// example, a threshold of 30 and a radius of 10 de-aggro it at 31 units and re-enable
		// aggro at 10.
		if (!this._isDeAggroed && toSpawner.magnitude > this._scriptCreep._deAggroThreshold)
		{
			this._isDeAggroed = true;
			this.Network_aggroedNetObj = null;
		}
		else if (this._isDeAggroed && toSpawner.magnitude <= this._scriptCreep._pathfindParams._wanderingRadius)
		{
			this._isDeAggroed = false;
		}
	}

	/// <summary>
	/// Hook of the target sync var: a non-null new target triggers the behavior's aggro response
	/// and the aggro sound, while clearing the target plays nothing.
	/// </summary>
	private void OnAggroedNetObjChange(NetworkIdentity _old, NetworkIdentity _new)
	{
		if (_new && this._creepBehavior)
		{
			this._creepBehavior.Behavior_OnAggro();
		}
		if (_new)
		{
			this.Play_CreepSound(this._scriptCreep._generalCreepAudio._aggroSfx);
		}
	}

	/// <summary>
	/// Hook of the condition sync var: the model is hidden only while Dead, and entering Dead plays
	/// the death sound.
	/// </summary>
	private void OnCreepConditionChange(CreepCondition _old, CreepCondition _new)
	{
		if (this._creepObject)
		{
			this._creepObject.SetActive(_new != CreepCondition.Dead);
		}
		if (_new == CreepCondition.Dead)
		{
			this.Play_CreepSound(this._scriptCreep._generalCreepAudio._deathSfx);
		}
	}

	#region Sound
	[ClientRpc]
	private void Rpc_PlayPainSound()
	{
		this.Play_CreepSound(this._scriptCreep._generalCreepAudio._painSfx);
	}

	[ClientRpc]
	public void Rpc_PlayIdleSound()
	{
		AudioClip[] idleSfx = this._scriptCreep._generalCreepAudio._idleSfx;
		this.Play_CreepSound(idleSfx[UnityEngine.Random.Range(0, idleSfx.Length)]);
	}

	private void Play_CreepSound(AudioClip _clip)
	{
		// The sound plays only when there is no main player or the main player is in the creep's
		// scene.
		if (Player._mainPlayer && Player._mainPlayer.gameObject.scene != base.gameObject.scene)
		{
			return;
		}
		this._creepDynamicASrc.PlayOneShot(_clip, 0.45f);
	}
	#endregion

	#region Animation
	[Server]
	public void Server_CrossFadeAnim(string _animName, float _fadeTime, int _layer)
	{
		// An animation whose name starts with Attack enables the attack colliders for
		// _attackColliderTime seconds. The pending disable is cancelled first, so a new attack
		// restarts the window instead of being cut short by the previous one.
		if (_animName.StartsWith("Attack"))
		{
			this.Set_AttackColliders(true);
			base.CancelInvoke("Disable_AttackColliders");
			base.Invoke("Disable_AttackColliders", this._attackColliderTime);
		}
		this.Rpc_CrossFadeAnim(_animName, _fadeTime, _layer);
	}

	[ClientRpc]
	public void Rpc_CrossFadeAnim(string _animName, float _fadeTime, int _layer)
	{
		if (this._creepAnim)
		{
			this._creepAnim.CrossFade(_animName, _fadeTime, _layer);
		}
	}

	[ClientRpc]
	public void Rpc_PlayAggroIcon(AggroIconType _iconType)
	{
		if (this._aggroIconAnim)
		{
			// The icon is lifted to the creep type's height, and the enum name is the animator
			// state it plays, so the states must be named Aggro and Awareness.
			this._aggroIconAnim.transform.localPosition = Vector3.up * this._scriptCreep._aggroiconYPosition;
			this._aggroIconAnim.CrossFade(_iconType.ToString(), 0f, 0);
		}
	}

	private void Disable_AttackColliders()
	{
		this.Set_AttackColliders(false);
	}

	private void Set_AttackColliders(bool _enable)
	{
		for (int i = 0; i < this._attackColliders.Length; i++)
		{
			this._attackColliders[i]._disableCollider = !_enable;
			this._attackColliders[i].GetComponent<Collider>().enabled = _enable;
		}
	}
	#endregion

	#region Hurt / Death
	[Server]
	public void Server_OnHurt(DamageStruct _damage)
	{
		if (this._currentCreepCondition != CreepCondition.Active)
		{
			return;
		}
		this._creepBehavior.Behavior_OnHurt();
		this.Rpc_PlayPainSound();
		bool immuneToKnockback = this._isSpecialCreep ? this._scriptCreep._specialCreepOverrides[this._specialCreepIndex]._specialCreepImmuneToKnockback : this._scriptCreep._immuneToKnockback;
		if (!immuneToKnockback && _damage._appliedForce > 0f)
		{
			// Knockback pauses pathfinding for _knockbackTime and adds an instant velocity along
			// the hit direction, scaled by the force.
			this._pathFindCtrl.Disable_Pathfinding(this._knockbackTime);
			this._creepRB.AddForce(_damage._dir * _damage._appliedForce, ForceMode.VelocityChange);
			this._creepBehavior._knockbackBuffer = this._knockbackTime;
			this.Server_CrossFadeAnim("Hurt", 0.085f, 2);
		}
		if (!_damage._netObj)
		{
			return;
		}
		Vector3 toAttacker = _damage._netObj.transform.position - base.transform.position;
		toAttacker.y = 0f;
		// Facing is skipped when the attacker stands at the same horizontal spot, since a zero
		// vector gives no look direction.
		if (this._scriptCreep._faceTargetWhenHurt && toAttacker != Vector3.zero)
		{
			base.transform.rotation = Quaternion.LookRotation(toAttacker);
		}
		// Only a hit from a player aggroes, and only while the creep has no target and is not
		// leashed back; a later hit from another player keeps the first target.
		if (!this._aggroedNetObj && !this._isDeAggroed && _damage._netObj.GetComponent<Player>())
		{
			this.Rpc_PlayAggroIcon(AggroIconType.Aggro);
			this._pathFindCtrl._blocked = false;
			this.Network_aggroedNetObj = _damage._netObj;
		}
	}

	[Server]
	public void Server_OnDeath()
	{
		// A repeated death call is ignored, so experience and loot are granted once per life.
		if (this._currentCreepCondition == CreepCondition.Dead)
		{
			return;
		}
		this.Network_currentCreepCondition = CreepCondition.Dead;
		this._creepSubCollider.enabled = false;
		this.Disable_AttackColliders();
		this._creepBehavior.Behavior_OnDeath();
		NetworkIdentity taggedID = null;
		if (this._playerTagged)
		{
			taggedID = this._playerTagged.netIdentity;
			// The tagged player gets the experience, and its identity tags the loot; with no
			// tagged player, the loot drops untagged.
			this._playerTagged.GetComponent<PlayerStats>().Server_AddExperience(this._statStruct._experience);
		}
		this.Server_DropItems(taggedID);
		this._playerTagged = null;
		this._isDeAggroed = false;
		this.Network_aggroedNetObj = null;
		this._respawnBuffer = true;
		base.Invoke("End_RespawnBuffer", this._respawnTime);
	}

	private void Server_DropItems(NetworkIdentity _taggedID)
	{
		int medianCurrencyDrop = this._scriptCreep._medianCurrencyDrop;
		int currencyDropRange = this._scriptCreep._currencyDropRange;
		ItemDrop[] itemDrops = this._scriptCreep._itemDrops;
		if (this._isSpecialCreep)
		{
			SpecialCreepOverride specialCreepOverride = this._scriptCreep._specialCreepOverrides[this._specialCreepIndex];
			medianCurrencyDrop = specialCreepOverride._medianCurrencyDrop;
			currencyDropRange = specialCreepOverride._currencyDropRange;
			itemDrops = specialCreepOverride._itemDrops;
		}
		// Currency is uniform over median ± range, inclusive, because the int upper bound is
		// exclusive: a median of 10 and a range of 3 give 7 to 13. A zero median or a roll at or
		// below zero drops no currency.
		int droppedCurrency = UnityEngine.Random.Range(medianCurrencyDrop - currencyDropRange, medianCurrencyDrop + currencyDropRange + 1);
		if (medianCurrencyDrop > 0 && droppedCurrency > 0)
		{
			ItemObject.Server_DropItemObject(default(ItemStruct), droppedCurrency, base.transform.position, base.gameObject.scene, _taggedID);
		}
		for (int i = 0; i < itemDrops.Length; i++)
		{
			// Each entry rolls on its own, so several items can drop at once; a chance of 1 always
			// passes, since Random.value never exceeds 1.
			if (itemDrops[i]._item && UnityEngine.Random.value <= itemDrops[i]._dropChance)
			{
				ItemStruct itemStruct = new ItemStruct
				{
					_itemName = itemDrops[i]._item._itemName,
					_quantity = 1,
					_maxQuantity = itemDrops[i]._item._maxStackAmount
				};
				ItemObject.Server_DropItemObject(itemStruct, 0, base.transform.position, base.gameObject.scene, _taggedID);
			}
		}
	}

	private void End_RespawnBuffer()
	{
		this._respawnBuffer = false;
	}
	#endregion

	[SyncVar(hook = "OnAggroedNetObjChange")]
	public NetworkIdentity _aggroedNetObj;

	[SyncVar]
	public string _creepBaseName;

	[SyncVar(hook = "OnCreepConditionChange")]
	public CreepCondition _currentCreepCondition = CreepCondition.Spawning;

	/// <summary>
	/// Each setter passes its own dirty bit (1, 2 or 4) and its hook, so writes must go through
	/// these properties, not the fields, for the value to sync and the hook to run.
	/// </summary>
	public NetworkIdentity Network_aggroedNetObj { get => this._aggroedNetObj; [param: In] set => base.GeneratedSyncVarSetter(value, ref this._aggroedNetObj, 1UL, this.OnAggroedNetObjChange); }

	public string Network_creepBaseName { get => this._creepBaseName; [param: In] set => base.GeneratedSyncVarSetter(value, ref this._creepBaseName, 2UL, null); }

	public CreepCondition Network_currentCreepCondition { get => this._currentCreepCondition; [param: In] set => base.GeneratedSyncVarSetter(value, ref this._currentCreepCondition, 4UL, this.OnCreepConditionChange); }

	[Header("Creep Info")]
	public ScriptableCreep _scriptCreep;

	public string _creepDisplayName;

	public int _creepLevel;

	public ScriptableCombatElement _combatElement;

	public StatStruct _statStruct;

	public bool _isSpecialCreep;

	public int _specialCreepIndex;

	public Player _playerTagged;

	[Header("Conditions")]
	public bool _isDeAggroed;

	public bool _suppressSpecialCreepOverride;

	public bool _suppressWandererBehavior;

	public bool _respawnBuffer;

	public bool _taggedForDeletion;

	[SerializeField]
	private float _respawnTime = 8f;

	[SerializeField]
	private float _knockbackTime = 0.45f;

	[SerializeField]
	private float _attackColliderTime = 0.35f;

	/// <summary>
	/// Its position anchors the leash; with no spawner, the creep never de-aggroes.
	/// </summary>
	public CreepSpawner _parentCreepSpawner;

	[Header("Components")]
	public GameObject _creepObject;

	public Collider _creepSubCollider;

	public Rigidbody _creepRB;

	public AudioSource _creepDynamicASrc;

	public Animator _aggroIconAnim;

	public RaycastPathFinder _pathFindCtrl;

	private StatusEntity _statusEntity;

	private CreepBehavior _creepBehavior;

	private Animator _creepAnim;

	private DamageCollider[] _attackColliders = new DamageCollider[0];
}
