/*
 * Drives a creep's movement on the server only. Each physics step it picks a target: the object it
 * is aggroed on, its spawner when de-aggroed, a patrol node that advances on a timer, or a random
 * wander point around its spawner. It then turns toward the target on the horizontal plane and
 * sets the rigidbody's horizontal velocity, leaving vertical velocity to physics. A forward
 * raycast marks the way blocked, which stops movement and makes a wanderer pick a new point.
 * Disable_Pathfinding pauses all of this for a given time.
 */
using System;
using UnityEngine;

public class RaycastPathFinder : MonoBehaviour
{
	private void Awake()
	{
		this._creep = base.GetComponent<Creep>();
		this._rb = base.GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		// Clients leave velocity untouched.
		if (!this._creep.isServer)
		{
			return;
		}
		if (this._creep._currentCreepCondition != CreepCondition.Active)
		{
			this._rb.velocity = new Vector3(0f, this._rb.velocity.y, 0f);
			return;
		}
		if (this._disableBuffer > 0f)
		{
			this._disableBuffer -= Time.deltaTime;
			return;
		}
		PathfindingParams pathfindParams = this._creep._scriptCreep._pathfindParams;
		// Chasing and returning to the spawner use the aggro speed; every other branch switches to
		// the normal speed.
		float moveSpeed = pathfindParams._aggroMovementSpeed;
		Vector3 targetPosition;
		if (this._creep.Network_aggroedNetObj)
		{
			this._target = this._creep.Network_aggroedNetObj.transform;
			targetPosition = this._target.position;
		}
		else if (this._creep._isDeAggroed && this._creep._parentCreepSpawner)
		{
			this._target = this._creep._parentCreepSpawner.transform;
			targetPosition = this._target.position;
		}
		else if (this._pathFindNodes.Length != 0)
		{
			this._nodeBuffer += Time.deltaTime;
			if (this._nodeBuffer >= this._timeBetweenNodes)
			{
				this._nodeBuffer = 0f;
				// Nodes advance on time, not on arrival, and wrap around: with 3 nodes, index 2
				// goes back to 0.
				this._currentNodeIndex = (this._currentNodeIndex + 1) % this._pathFindNodes.Length;
			}
			this._target = this._pathFindNodes[this._currentNodeIndex];
			targetPosition = this._target.position;
			moveSpeed = pathfindParams._movementSpeed;
		}
		else
		{
			this._target = null;
			moveSpeed = pathfindParams._movementSpeed;
			if (this._creep._suppressWandererBehavior || !pathfindParams._wanderingPathfinder)
			{
				targetPosition = base.transform.position;
			}
			else
			{
				this._wanderBuffer -= Time.deltaTime;
				// A new point is picked when the timer runs out or the last step was blocked; only
				// the timer case plays the idle sound.
				if (this._wanderBuffer <= 0f || this._blocked)
				{
					Vector3 wanderCenter = this._creep._parentCreepSpawner ? this._creep._parentCreepSpawner.transform.position : base.transform.position;
					Vector2 wanderOffset = UnityEngine.Random.insideUnitCircle * pathfindParams._wanderingRadius;
					this._wanderPoint = wanderCenter + new Vector3(wanderOffset.x, 0f, wanderOffset.y);
					if (this._wanderBuffer <= 0f)
					{
						this._creep.Rpc_PlayIdleSound();
					}
					this._wanderBuffer = UnityEngine.Random.Range(pathfindParams._wanderResetFloor, pathfindParams._wanderResetCeiling);
				}
				targetPosition = this._wanderPoint;
			}
		}
		Vector3 toTarget = targetPosition - base.transform.position;
		// Height is ignored, so targets above or below do not tilt the creep or add vertical
		// speed.
		toTarget.y = 0f;
		bool isNearTarget = toTarget.magnitude <= pathfindParams._stoppingDistance;
		// Needs a Transform target, so wandering or standing still never sets this flag.
		this._isStoppedAndNearTarget = isNearTarget && this._target;
		// Skips near-zero directions, for which LookRotation has no defined facing.
		if (toTarget.magnitude > 0.01f)
		{
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(toTarget), pathfindParams._turnSpeed * Time.deltaTime);
		}
		// Checks marginCollision units ahead on the Default and Ground layers, ignoring triggers;
		// no check is made once near the target.
		this._blocked = !isNearTarget && base.gameObject.scene.GetPhysicsScene().Raycast(base.transform.position, toTarget.normalized, this.marginCollision, LayerMask.GetMask(new string[]
		{
			"Default",
			"Ground"
		}), QueryTriggerInteraction.Ignore);
		Vector3 moveVelocity = (isNearTarget || this._blocked) ? Vector3.zero : (toTarget.normalized * moveSpeed);
		this._rb.velocity = new Vector3(moveVelocity.x, this._rb.velocity.y, moveVelocity.z);
	}

	public void Disable_Pathfinding(float _time)
	{
		// FixedUpdate counts this down by Time.deltaTime and returns until it reaches zero.
		this._disableBuffer = _time;
		this._rb.velocity = new Vector3(0f, this._rb.velocity.y, 0f);
	}

	public bool RayGroundCheck()
	{
		// Starts half a unit above the pivot, so with the default distance of 5 it reaches 4.5
		// units below it.
		return base.gameObject.scene.GetPhysicsScene().Raycast(base.transform.position + Vector3.up * 0.5f, Vector3.down, this._groundCheckDistance, LayerMask.GetMask(new string[]
		{
			"Ground"
		}), QueryTriggerInteraction.Ignore);
	}

	[Header("Raycast Pathfinder")]
	public Transform _target;

	public float marginCollision = 2.85f;

	public bool _isStoppedAndNearTarget;

	public bool _blocked;

	[SerializeField]
	private float _groundCheckDistance = 5f;

	[Header("Path Nodes")]
	public Transform[] _pathFindNodes = new Transform[0];

	public float _timeBetweenNodes = 7.5f;

	private Creep _creep;

	private Rigidbody _rb;

	private float _disableBuffer;

	private float _nodeBuffer;

	private int _currentNodeIndex;

	private float _wanderBuffer;

	private Vector3 _wanderPoint;
}
