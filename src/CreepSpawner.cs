/*
 * Server-side spawner that creates creeps of one ScriptableCreep type in its own scene and manages
 * them afterwards. Each frame, Handle_CreepSpawnBehavior uses the trigger and distance settings to
 * decide whether to schedule Init_SpawnCreep through Invoke. Handle_SpawnedCreeps then revives or
 * removes creeps that have died. Every creep created goes into _spawnedCreeps, which drives the
 * count check, respawning and bulk removal. Clear_DisableSpawner halts all of this and clears the
 * creeps after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreepSpawner : NetworkBehaviour
{
	public override void OnStopServer()
	{
		base.OnStopServer();
		// Only forgets the creeps; it does not unspawn or destroy them.
		this._spawnedCreeps.Clear();
	}

	private void Update()
	{
		if (this._disableSpawner)
		{
			return;
		}
		this.Handle_CreepSpawnBehavior();
		this.Handle_SpawnedCreeps();
	}

	[ServerCallback]
	public void Init_Trigger()
	{
		// Latches once; nothing in this class clears _isTriggered, so a triggered spawner keeps
		// spawning.
		if (!this._spawnByTrigger)
		{
			return;
		}
		if (this._isTriggered)
		{
			return;
		}
		this._isTriggered = true;
	}

	[ServerCallback]
	private void Handle_CreepSpawnBehavior()
	{
		if (this._spawnByTrigger && !this._isTriggered)
		{
			return;
		}
		if (!this._creepToSpawn)
		{
			Debug.LogError("There is no creep assigned to this spawner. Add a creep to it.");
			return;
		}
		PhysicsScene physicsScene = this.gameObject.scene.GetPhysicsScene();
		// One slot is enough, since this only needs to know whether any player is within
		// _distanceDetectionRadius.
		Collider[] nearbyPlayers = new Collider[1];
		physicsScene.OverlapSphere(base.transform.position, this._distanceDetectionRadius, nearbyPlayers, LayerMask.GetMask(new string[]
		{
			"PlayerObject"
		}), QueryTriggerInteraction.Collide);
		// With no player in range, any pending spawn is cancelled and all creeps are removed. This
		// also clears _spawnedSingleCreep, so the creep returns when a player comes back.
		if (this._spawnByDistance && nearbyPlayers[0] == null)
		{
			if (base.IsInvoking("Init_SpawnCreep"))
			{
				base.CancelInvoke("Init_SpawnCreep");
			}
			this.Remove_AllSpawnedCreeps();
		}
		if (this._spawnByDistance && nearbyPlayers[0] != null)
		{
			// Both handlers are called, and each returns early unless _creepCount fits its case:
			// above one or not.
			this.Handle_SpawnBehavior_MultipleCreeps();
			this.Handle_SpawnBehavior_SingleCreep();
		}
		if (!this._spawnByDistance)
		{
			this.Handle_SpawnBehavior_MultipleCreeps();
			this.Handle_SpawnBehavior_SingleCreep();
		}
	}

	private void Handle_SpawnBehavior_MultipleCreeps()
	{
		if (this._creepCount <= 1)
		{
			return;
		}
		if (this._spawnRadius <= 0f)
		{
			return;
		}
		if (this._spawnedCreeps.Count < this._creepCount)
		{
			// Int Random.Range excludes the ceiling, so floor 2 and ceiling 5 give a delay of 2, 3
			// or 4 seconds. Only one spawn is pending at a time, so creeps appear one per delay
			// until the list holds _creepCount. Dead creeps stay in the list and still count.
			int spawnDelay = UnityEngine.Random.Range(this._timeBetweenSpawns_floor, this._timeBetweenSpawns_ceiling);
			if (!base.IsInvoking("Init_SpawnCreep"))
			{
				base.Invoke("Init_SpawnCreep", spawnDelay);
			}
		}
	}

	private void Handle_SpawnBehavior_SingleCreep()
	{
		if (this._creepCount > 1)
		{
			return;
		}
		if (this._spawnedSingleCreep)
		{
			return;
		}
		if (!base.IsInvoking("Init_SpawnCreep"))
		{
			base.Invoke("Init_SpawnCreep", 0f);
		}
		// Set when the spawn is scheduled, not when it succeeds; only Remove_AllSpawnedCreeps
		// clears it.
		this._spawnedSingleCreep = true;
	}

	[ServerCallback]
	public void Remove_AllSpawnedCreeps()
	{
		if (this._spawnedCreeps.Count <= 0)
		{
			return;
		}
		// Already destroyed entries are skipped; the rest are unspawned from the network before
		// being destroyed.
		foreach (Creep creep in this._spawnedCreeps)
		{
			if (!creep)
			{
				continue;
			}
			NetworkServer.UnSpawn(creep.gameObject);
			UnityEngine.Object.Destroy(creep.gameObject);
		}
		this._spawnedCreeps.Clear();
		this._spawnedSingleCreep = false;
	}

	[ServerCallback]
	public void Clear_DisableSpawner()
	{
		// Spawning stops at once, while the creeps are removed _invokeTimeToClearDisable seconds
		// later (2.45 by default).
		base.Invoke("Remove_AllSpawnedCreeps", this._invokeTimeToClearDisable);
		this._disableSpawner = true;
	}

	[ServerCallback]
	public void Init_SpawnCreep()
	{
		PhysicsScene physicsScene = this.gameObject.scene.GetPhysicsScene();
		// The ray starts at a random point within _spawnRadius of the spawner, raised to 12.5
		// above it, and is cast straight down onto Ground. If it misses, no creep is made; in
		// multi-creep mode a later frame schedules another try.
		Vector3 spawnRayOrigin = base.transform.position + UnityEngine.Random.insideUnitSphere * this._spawnRadius;
		spawnRayOrigin.y = base.transform.position.y + 12.5f;
		RaycastHit raycastHit;
		if (physicsScene.Raycast(spawnRayOrigin, Vector3.down, out raycastHit, float.PositiveInfinity, LayerMask.GetMask(new string[]
		{
			"Ground"
		}), QueryTriggerInteraction.UseGlobal))
		{
			ScriptableCreep creepToSpawn = this._creepToSpawn;
			GameObject creepObject = UnityEngine.Object.Instantiate<GameObject>(AtlyssNetworkManager._current._networkObjectLibrary._creepObject);
			creepObject.transform.position = raycastHit.point + Vector3.up * 3.65f;
			if (this._setSpawnerRotationOnSpawn)
			{
				creepObject.transform.rotation = base.transform.rotation;
			}
			else
			{
				creepObject.transform.rotation = Quaternion.Euler(new Vector3(0f, UnityEngine.Random.Range(0, 360), 0f));
			}
			Creep creep = creepObject.GetComponent<Creep>();
			RaycastPathFinder raycastPathFinder = creep.GetComponent<RaycastPathFinder>();
			creep._scriptCreep = creepToSpawn;
			creep.Network_creepBaseName = creepToSpawn._creepName;
			creep._suppressSpecialCreepOverride = this._suppressSpecialCreepOverride;
			creep._suppressWandererBehavior = this._suppressWandererBehavior;
			creep._parentCreepSpawner = this;
			raycastPathFinder.marginCollision = this._wallDetectionMargin;
			// With patrol nodes set, the creep starts with the first node as its target.
			if (this._pathFindNodes.Length != 0)
			{
				raycastPathFinder._pathFindNodes = this._pathFindNodes;
				raycastPathFinder._target = this._pathFindNodes[0];
				raycastPathFinder._timeBetweenNodes = this._timeBetweenNodes;
			}
			this._spawnedCreeps.Add(creep);
			// Moved into the spawner's scene before NetworkServer.Spawn, so the creep's
			// scene-based physics queries run in the spawner's physics scene.
			SceneManager.MoveGameObjectToScene(creepObject, this.gameObject.scene);
			NetworkServer.Spawn(creepObject);
			if (this._aggroApplyRadius > 0f)
			{
				Collider[] nearbyPlayers = new Collider[5];
				physicsScene.OverlapSphere(base.transform.position, this._aggroApplyRadius, nearbyPlayers, LayerMask.GetMask(new string[]
				{
					"PlayerObject"
				}), QueryTriggerInteraction.Collide);
				// The first filled slot, out of up to five players within _aggroApplyRadius,
				// becomes the creep's target right after spawning.
				for (int i = 0; i < nearbyPlayers.Length; i++)
				{
					if (!(nearbyPlayers[i] == null))
					{
						creep.Network_aggroedNetObj = nearbyPlayers[i].gameObject.GetComponent<NetworkIdentity>();
						break;
					}
				}
			}
		}
	}

	[ServerCallback]
	private void Handle_SpawnedCreeps()
	{
		if (this._spawnedCreeps.Count <= 0)
		{
			return;
		}
		PhysicsScene physicsScene = this.gameObject.scene.GetPhysicsScene();
		for (int i = 0; i < this._spawnedCreeps.Count; i++)
		{
			// A dead creep is revived only when respawning is on and its _respawnBuffer is not
			// set. The same object is moved to a new ground point, set to Spawning and given
			// BaseCreep_OnSpawn. If the ground ray misses, the creep stays dead and the revive is
			// retried next frame.
			if (this._spawnedCreeps[i]._currentCreepCondition == CreepCondition.Dead)
			{
				if (!this._spawnedCreeps[i]._respawnBuffer && this._respawnCreeps)
				{
					Vector3 spawnRayOrigin = base.transform.position + UnityEngine.Random.insideUnitSphere * this._spawnRadius;
					spawnRayOrigin.y = base.transform.position.y + 12.5f;
					RaycastHit raycastHit;
					if (physicsScene.Raycast(spawnRayOrigin, Vector3.down, out raycastHit, float.PositiveInfinity, LayerMask.GetMask(new string[]
					{
						"Ground"
					}), QueryTriggerInteraction.UseGlobal))
					{
						this._spawnedCreeps[i].Network_currentCreepCondition = CreepCondition.Spawning;
						this._spawnedCreeps[i].transform.position = raycastHit.point + Vector3.up * 3.65f;
						if (this._setSpawnerRotationOnSpawn)
						{
							this._spawnedCreeps[i].transform.rotation = base.transform.rotation;
						}
						else
						{
							this._spawnedCreeps[i].transform.rotation = Quaternion.Euler(new Vector3(0f, UnityEngine.Random.Range(0, 360), 0f));
						}
						if (this._pathFindNodes.Length != 0)
						{
							this._spawnedCreeps[i]._pathFindCtrl._pathFindNodes = this._pathFindNodes;
							this._spawnedCreeps[i]._pathFindCtrl._target = this._pathFindNodes[0];
							this._spawnedCreeps[i]._pathFindCtrl._timeBetweenNodes = this._timeBetweenNodes;
						}
						this._spawnedCreeps[i].BaseCreep_OnSpawn();
					}
				}
				// Without respawning, each dead creep is scheduled for removal once;
				// _taggedForDeletion stops a new coroutine from starting every frame.
				if (!this._respawnCreeps && !this._spawnedCreeps[i]._taggedForDeletion)
				{
					base.StartCoroutine(this.Remove_SingleCreep(this._spawnedCreeps[i]));
					this._spawnedCreeps[i]._taggedForDeletion = true;
				}
			}
		}
	}

	private IEnumerator Remove_SingleCreep(Creep _creep)
	{
		// After the wait the creep may already be gone, for example through
		// Remove_AllSpawnedCreeps, so it is checked before unspawning.
		if (this._spawnedCreeps.Count > 0)
		{
			yield return new WaitForSeconds(this._invokeTimeToClearDisable);
			if (!_creep)
			{
				yield break;
			}
			NetworkServer.UnSpawn(_creep.gameObject);
			UnityEngine.Object.Destroy(_creep._creepObject);
			UnityEngine.Object.Destroy(_creep.gameObject);
		}
		yield break;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		RaycastHit raycastHit;
		// Unlike spawning, these gizmos use the default Physics scene. They show the spawn radius
		// on the ground below the spawner, the patrol node icons and, in red, the instant aggro
		// radius.
		if (Physics.Raycast(base.transform.position, Vector3.down, out raycastHit, float.PositiveInfinity, LayerMask.GetMask(new string[]
		{
			"Ground"
		})))
		{
			Ray ray = new Ray(raycastHit.point, base.transform.forward);
			Gizmos.DrawWireSphere(raycastHit.point, this._spawnRadius);
			Gizmos.DrawRay(ray);
			Vector3 position = raycastHit.point;
			position.y += 2.5f;
			Gizmos.DrawIcon(position, "creepSpawn", false);
		}
		for (int i = 0; i < this._pathFindNodes.Length; i++)
		{
			Gizmos.DrawIcon(this._pathFindNodes[i].position, "_creepPatrolNodeIco", false);
		}
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(base.transform.position, this._aggroApplyRadius);
	}

	[SerializeField]
	private bool _spawnByTrigger;

	[SerializeField]
	private bool _suppressSpecialCreepOverride;

	[SerializeField]
	private bool _setSpawnerRotationOnSpawn;

	[SerializeField]
	private bool _respawnCreeps = true;

	public bool _suppressWandererBehavior;

	private List<Creep> _spawnedCreeps = new List<Creep>();

	[Header("Creep Spawner Parameters")]
	[SerializeField]
	private ScriptableCreep _creepToSpawn;

	/// <summary>
	/// A value of 1 selects single-creep mode. Anything higher uses the timed multi-creep path,
	/// which also needs _spawnRadius above zero.
	/// </summary>
	[SerializeField]
	[Range(1f, 15f)]
	private int _creepCount = 1;

	[SerializeField]
	[Range(1f, 300f)]
	private float _spawnRadius;

	/// <summary>
	/// Whole seconds, used as the bounds of the random delay between multi-creep spawns.
	/// </summary>
	[SerializeField]
	private int _timeBetweenSpawns_floor;

	[SerializeField]
	private int _timeBetweenSpawns_ceiling;

	[SerializeField]
	private float _invokeTimeToClearDisable = 2.45f;

	private int _currentCreepCapacity;

	private bool _spawnedSingleCreep;

	private bool _isTriggered;

	private bool _disableSpawner;

	[Header("Instant Aggro Radius")]
	public float _aggroApplyRadius;

	[Header("Network Trigger Relation")]
	public InteractTrigger _triggerPrompt;

	[Header("Distance Detection")]
	[SerializeField]
	private float _distanceDetectionRadius = 165.5f;

	[SerializeField]
	private bool _spawnByDistance;

	[Header("Pathfinding Elements")]
	[SerializeField]
	private Transform[] _pathFindNodes = new Transform[0];

	[SerializeField]
	private float _timeBetweenNodes = 7.5f;

	[SerializeField]
	private float _wallDetectionMargin = 2.85f;
}
