/*
 * Melee attack loop that CreepBehavior drives on the server while the creep has an aggro target. A
 * countdown gates the attacks. Each attack plays an Attack0N animation, can halt movement, and
 * restarts the countdown at _attackRate. When the countdown expires without an attack,
 * Reset_Behavior fades the attack layer to Empty and the creep retries 0.65 seconds later.
 */
using System;
using Mirror;
using UnityEngine;
using UnityEngine.AI;

public class CombatCreep : CreepBehavior
{
	[Header("Standard / Combat Creep")]
	[SerializeField]
	[Range(1f, 3f)]
	private int _maxAttackSwings = 3;

	[SerializeField]
	private float _attackRate = 3f;

	[SerializeField]
	private CombatCreep.SwingState _currentSwingState = CombatCreep.SwingState.Swing_One;

	[SerializeField]
	private bool _randomizeSwingState = true;

	[SerializeField]
	private bool _stopMovementWhileAttacking = true;

	private float _currentAttackRateBuffer;

	private enum SwingState
	{
		Swing_One,
		Swing_Two,
		Swing_Three
	}

	public override void Behavior_OnSpawn()
	{
		if (base._baseCreep.isServer)
		{
			base._baseCreep._creepSubCollider.enabled = true;
		}
		this._currentAttackRateBuffer = this._attackRate;
	}

	public override void Behavior_OnAggro()
	{
	}

	public override void Behavior_OnAttack()
	{
		if (this._randomizeSwingState)
		{
			// Random.Range with int bounds excludes 4, so this picks Attack01 to Attack03 and
			// ignores _maxAttackSwings.
			base._baseCreep.Server_CrossFadeAnim(string.Format("Attack0{0}", UnityEngine.Random.Range(1, 4)), 0.1f, 1);
		}
		else
		{
			base._baseCreep.Server_CrossFadeAnim(string.Format("Attack0{0}", (int)this._currentSwingState + 1), 0.1f, 1);
			// Cycles the swings in order, wrapping at _maxAttackSwings: with 2 it plays Attack01,
			// Attack02, Attack01.
			this._currentSwingState = (CombatCreep.SwingState)(((int)this._currentSwingState + 1) % this._maxAttackSwings);
		}
		if (this._stopMovementWhileAttacking)
		{
			base._baseCreep._pathFindCtrl.Disable_Pathfinding(0.85f);
			base._baseCreep._creepRB.velocity = new Vector3(0f, base._baseCreep._creepRB.velocity.y, 0f);
		}
		this._currentAttackRateBuffer = this._attackRate;
	}

	public override void Behavior_OnHurt()
	{
	}

	public override void Behavior_OnDeath()
	{
		this.Reset_Behavior();
	}

	public override void Reset_Behavior()
	{
		base._baseCreep.Server_CrossFadeAnim("Empty", 0f, 1);
		this._currentAttackRateBuffer = 0.65f;
		this._currentSwingState = CombatCreep.SwingState.Swing_One;
	}

	public override void Behavior_OnUpdate()
	{
		// An attack fires only on the frame this decrement takes the buffer to zero or below. If
		// the checks below fail on that frame, the next frame resets the buffer to 0.65. With
		// _attackRate 3, a blocked creep retries at about 3, 3.65 and 4.3 seconds.
		if (this._currentAttackRateBuffer > 0f)
		{
			this._currentAttackRateBuffer -= Time.deltaTime;
		}
		else
		{
			this.Reset_Behavior();
		}
		if (!base._baseCreep._pathFindCtrl._isStoppedAndNearTarget)
		{
			return;
		}
		if (base._baseCreep._pathFindCtrl._target != base._baseCreep.Network_aggroedNetObj.transform)
		{
			return;
		}
		if (base._knockbackBuffer > 0f)
		{
			return;
		}
		if (this._currentAttackRateBuffer <= 0f)
		{
			this.Behavior_OnAttack();
		}
	}

	public override void Behavior_OnFixedUpdate()
	{
	}
}
