/*
 * Base for the behavior script under a Creep. Awake finds the parent Creep and its
 * ScriptableCreep, and Update runs the knockback timer on every instance. Only on the server, and
 * only with an aggro target, does it forward to Behavior_OnUpdate and Behavior_OnFixedUpdate.
 */
using Mirror;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public abstract class CreepBehavior : MonoBehaviour
{
	public abstract void Behavior_OnFixedUpdate();

	public abstract void Behavior_OnUpdate();

	public abstract void Behavior_OnSpawn();

	public abstract void Behavior_OnAggro();

	public abstract void Behavior_OnAttack();

	public abstract void Behavior_OnHurt();

	public abstract void Behavior_OnDeath();

	public abstract void Reset_Behavior();

	private bool _isValidForUpdate()
	{
		if (!this._baseCreep.isServer)
		{
			return false;
		}
		return !(this._baseCreep.Network_aggroedNetObj == null);
	}

	public virtual void Awake()
	{
		this._baseCreep = base.GetComponentInParent<Creep>();
		this._scriptCreep = this._baseCreep._scriptCreep;
	}

	public virtual void Update()
	{
		// The knockback timer counts down only while the ground raycast succeeds, so an airborne
		// creep stays knocked back.
		if (this._knockbackBuffer > 0f && this._baseCreep._pathFindCtrl.RayGroundCheck())
		{
			this._isKnockedBack = true;
			this._knockbackBuffer -= Time.deltaTime;
		}
		// Runs once per knockback: the flag stops the layer 2 Empty cross-fade from repeating
		// every frame.
		if (this._knockbackBuffer <= 0f && this._isKnockedBack)
		{
			this._baseCreep.Rpc_CrossFadeAnim("Empty", 0.085f, 2);
			this._knockbackBuffer = 0f;
			this._isKnockedBack = false;
		}
		if (!this._isValidForUpdate())
		{
			return;
		}
		this.Behavior_OnUpdate();
	}

	public void FixedUpdate()
	{
		if (!this._isValidForUpdate())
		{
			return;
		}
		this.Behavior_OnFixedUpdate();
	}

	public void Play_CreepAttackSound(int _value)
	{
		// Skips the sound when a local player exists and is in a different scene from this creep.
		if (Player._mainPlayer && Player._mainPlayer.gameObject.scene != base.gameObject.scene)
		{
			return;
		}
		this._baseCreep._creepDynamicASrc.PlayOneShot(this._scriptCreep._generalCreepAudio._attackSfx[_value], 0.45f);
	}

	[HideInInspector]
	public Creep _baseCreep;

	[HideInInspector]
	public ScriptableCreep _scriptCreep;

	/// <summary>
	/// Seconds of knockback left; CombatCreep holds off attacks while this is above zero.
	/// </summary>
	public float _knockbackBuffer;

	private bool _isKnockedBack;
}
