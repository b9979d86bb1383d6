/*
 * Server-side aggro detection for a hostile creep, with two paths. A player staying inside the
 * cone trigger is aggroed at once, unless the forward raycast hits something else first.
 * Otherwise, players inside the awareness sphere get a percentage roll. On success the creep
 * stops, turns toward where the player stood and grows its cone, with a 3.5 second cooldown
 * between rolls. The cone collider is switched off while the creep has a target, is inactive or is
 * not hostile.
 */
using System;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreepLineOfSight : MonoBehaviour
{
	private void OnTriggerStay(Collider other)
	{
		if (!this._baseCreep.isServer)
		{
			return;
		}
		if (this._baseCreep._isDeAggroed)
		{
			return;
		}
		if (this._baseCreep.Network_aggroedNetObj)
		{
			return;
		}
		if (this._baseCreep._currentCreepCondition != CreepCondition.Active)
		{
			return;
		}
		if (!(this._baseCreep._scriptCreep._creepHostilityCondition == CreepHostilityCondition.Hostile))
		{
			return;
		}
		if (other.gameObject.GetComponent<Player>())
		{
			RaycastHit raycastHit;
			// The ray follows the creep's facing, not the direction to the player. A miss does not
			// block aggro; only a hit on another collider does.
			if (this.gameObject.scene.GetPhysicsScene().Raycast(base.transform.position, base.transform.forward, out raycastHit, float.PositiveInfinity, this._layerMask, QueryTriggerInteraction.Ignore))
			{
				if (raycastHit.collider.gameObject != other.gameObject)
				{
					return;
				}
			}
			Player player = other.gameObject.GetComponent<Player>();
			PlayerStats playerStats = other.gameObject.GetComponent<PlayerStats>();
			NetworkIdentity playerIdentity = other.gameObject.GetComponent<NetworkIdentity>();
			if (player._currentPlayerCondition != PlayerCondition.Active)
			{
				return;
			}
			// Players five or more levels above the creep are ignored: for a level 3 creep, level
			// 8 is skipped and level 7 is aggroed.
			if (playerStats._currentLevel >= this._baseCreep._creepLevel + 5)
			{
				return;
			}
			this._baseCreep.Rpc_PlayAggroIcon(AggroIconType.Aggro);
			this._baseCreep._pathFindCtrl._blocked = false;
			this._baseCreep.Network_aggroedNetObj = playerIdentity;
		}
	}

	private void Update()
	{
		if (!this._baseCreep.isServer)
		{
			return;
		}
		if (!(this._baseCreep._scriptCreep._creepHostilityCondition == CreepHostilityCondition.Hostile))
		{
			this._coneCollider.GetComponent<MeshCollider>().enabled = false;
			return;
		}
		if (this._baseCreep._currentCreepCondition != CreepCondition.Active)
		{
			this._coneCollider.GetComponent<MeshCollider>().enabled = false;
			// While inactive, the interest state is reset, holding a one-second wait before the
			// next awareness roll.
			this._interestBuffer = 1f;
			this._isInterested = false;
			return;
		}
		this._coneCollider.GetComponent<MeshCollider>().enabled = !this._baseCreep.Network_aggroedNetObj;
		// Copied every frame, so the ScriptableCreep overwrites the inspector values of these two
		// public fields.
		this._awarenessRadius = this._baseCreep._scriptCreep._awarenessRadius;
		this._awarenessChance = this._baseCreep._scriptCreep._awarenessChance;
		this.Handle_AggroCondition();
	}

	private void Handle_AggroCondition()
	{
		if (!this._baseCreep.isServer)
		{
			return;
		}
		if (this._baseCreep._isDeAggroed)
		{
			return;
		}
		if (this._baseCreep.Network_aggroedNetObj)
		{
			return;
		}
		if (!(this._baseCreep._scriptCreep._creepHostilityCondition == CreepHostilityCondition.Hostile))
		{
			return;
		}
		if (this._interestBuffer > 0f)
		{
			this._interestBuffer -= Time.deltaTime;
		}
		else
		{
			// Once the cooldown runs out, the cone returns to its resting scale of (1, 0.25, 1)
			// and interest ends.
			this._interestBuffer = 0f;
			this._coneCollider.transform.localScale = new Vector3(1f, 0.25f, 1f);
			this._isInterested = false;
		}
		PhysicsScene physicsScene = this.gameObject.scene.GetPhysicsScene();
		// At most three colliders are filled; further players in range get no roll.
		Collider[] nearbyPlayers = new Collider[3];
		physicsScene.OverlapSphere(this._baseCreep.transform.position, this._awarenessRadius, nearbyPlayers, LayerMask.GetMask(new string[]
		{
			"PlayerObject"
		}), QueryTriggerInteraction.Collide);
		for (int i = 0; i < nearbyPlayers.Length; i++)
		{
			if (!(nearbyPlayers[i] == null))
			{
				if (nearbyPlayers[i] != null && !this._isInterested && this._interestBuffer <= 0f)
				{
					// Random.Range(0, 100) yields 0 to 99, so _awarenessChance acts as a
					// percentage: 1 gives a 1% chance and 100 always succeeds. A failed roll still
					// restarts the 3.5 second cooldown, while an inactive player is skipped
					// without one.
					if (UnityEngine.Random.Range(0, 100) < this._awarenessChance)
					{
						if (nearbyPlayers[i].gameObject.GetComponent<Player>()._currentPlayerCondition != PlayerCondition.Active)
						{
							continue;
						}
						this._pointOfInterestSpot = nearbyPlayers[i].transform.position;
						this._pointOfInterestSpot.y = 0f;
						this._coneCollider.transform.localScale = new Vector3(0f, 0f, 0f);
						this._baseCreep.Rpc_PlayAggroIcon(AggroIconType.Awareness);
						this._interestBuffer = 3.5f;
						this._isInterested = true;
					}
					else
					{
						this._interestBuffer = 3.5f;
					}
				}
			}
		}
		if (this._isInterested)
		{
			Vector3 toPointOfInterest = this._pointOfInterestSpot - this._baseCreep.transform.position;
			toPointOfInterest.y = 0f;
			// Each frame while interested, the path target is dropped and pathfinding is disabled.
			// The creep turns only around the vertical axis toward the spot, and the cone eases
			// toward (1, 1.25, 1).
			this._baseCreep._pathFindCtrl._target = null;
			this._baseCreep._pathFindCtrl.Disable_Pathfinding(0.65f);
			this._baseCreep.transform.rotation = Quaternion.Lerp(this._baseCreep.transform.rotation, Quaternion.LookRotation(toPointOfInterest), 9.5f * Time.deltaTime);
			this._coneCollider.transform.localScale = Vector3.Lerp(this._coneCollider.transform.localScale, new Vector3(1f, 1.25f, 1f), 3.5f * Time.deltaTime);
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(this.transform.position, this._awarenessRadius);
	}

	[SerializeField]
	private Creep _baseCreep;

	[Header("Creep Line Of Sight / Aggro Cone")]
	public CustomPrimitiveColliders.ConeCollider _coneCollider;

	public float _awarenessRadius;

	[Range(1f, 100f)]
	public int _awarenessChance = 1;

	private Vector3 _pointOfInterestSpot;

	public LayerMask _layerMask;

	private float _interestBuffer;

	private bool _isInterested;
}
