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
		float num = pathfindParams._aggroMovementSpeed;
		Vector3 vector;
		if (this._creep.Network_aggroedNetObj)
		{
			this._target = this._creep.Network_aggroedNetObj.transform;
			vector = this._target.position;
		}
		else if (this._creep._isDeAggroed && this._creep._parentCreepSpawner)
		{
			this._target = this._creep._parentCreepSpawner.transform;
			vector = this._target.position;
		}
		else if (this._pathFindNodes.Length != 0)
		{
			this._nodeBuffer += Time.deltaTime;
			if (this._nodeBuffer >= this._timeBetweenNodes)
			{
				this._nodeBuffer = 0f;
				this._currentNodeIndex = (this._currentNodeIndex + 1) % this._pathFindNodes.Length;
			}
			this._target = this._pathFindNodes[this._currentNodeIndex];
			vector = this._target.position;
			num = pathfindParams._movementSpeed;
		}
		else
		{
			this._target = null;
			num = pathfindParams._movementSpeed;
			if (this._creep._suppressWandererBehavior || !pathfindParams._wanderingPathfinder)
			{
				vector = base.transform.position;
			}
			else
			{
				this._wanderBuffer -= Time.deltaTime;
				if (this._wanderBuffer <= 0f || this._blocked)
				{
					Vector3 a = this._creep._parentCreepSpawner ? this._creep._parentCreepSpawner.transform.position : base.transform.position;
					Vector2 vector2 = UnityEngine.Random.insideUnitCircle * pathfindParams._wanderingRadius;
					this._wanderPoint = a + new Vector3(vector2.x, 0f, vector2.y);
					if (this._wanderBuffer <= 0f)
					{
						this._creep.Rpc_PlayIdleSound();
					}
					this._wanderBuffer = UnityEngine.Random.Range(pathfindParams._wanderResetFloor, pathfindParams._wanderResetCeiling);
				}
				vector = this._wanderPoint;
			}
		}
		Vector3 vector3 = vector - base.transform.position;
		vector3.y = 0f;
		bool flag = vector3.magnitude <= pathfindParams._stoppingDistance;
		this._isStoppedAndNearTarget = flag && this._target;
		if (vector3.magnitude > 0.01f)
		{
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(vector3), pathfindParams._turnSpeed * Time.deltaTime);
		}
		this._blocked = !flag && base.gameObject.scene.GetPhysicsScene().Raycast(base.transform.position, vector3.normalized, this.marginCollision, LayerMask.GetMask(new string[]
		{
			"Default",
			"Ground"
		}), QueryTriggerInteraction.Ignore);
		Vector3 vector4 = (flag || this._blocked) ? Vector3.zero : (vector3.normalized * num);
		this._rb.velocity = new Vector3(vector4.x, this._rb.velocity.y, vector4.z);
	}

	public void Disable_Pathfinding(float _time)
	{
		this._disableBuffer = _time;
		this._rb.velocity = new Vector3(0f, this._rb.velocity.y, 0f);
	}

	public bool RayGroundCheck()
	{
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
