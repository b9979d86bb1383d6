/*
 * Creep behavior whose every hook is an empty override, so a creep using it acts only through the
 * base CreepBehavior update and knockback logic.
 */
using Mirror;
using UnityEngine;
using UnityEngine.AI;

public class CasterCreep : CreepBehavior
{
	public override void Behavior_OnSpawn()
	{
	}

	public override void Behavior_OnAggro()
	{
	}

	public override void Behavior_OnAttack()
	{
	}

	public override void Behavior_OnHurt()
	{
	}

	public override void Behavior_OnDeath()
	{
	}

	public override void Reset_Behavior()
	{
	}

	public override void Behavior_OnUpdate()
	{
	}

	public override void Behavior_OnFixedUpdate()
	{
	}
}
