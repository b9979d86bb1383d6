/*
 * Groups the movement, gravity and jump, and wandering settings into one serializable class, so
 * they can be edited as a nested block in the Inspector. It holds data only and has no behaviour.
 */
using UnityEngine;
using Mirror;

[System.Serializable]
public class PathfindingParams
{
    public float _stoppingDistance = 10.65f;
    [Header("Speed")]
    public float _movementSpeed = 35.5f;
    public float _aggroMovementSpeed = 65.5f;
    public float _turnSpeed = 12.65f;

    [Space]
    [Header("Gravity / Jumping")]
    public float _gravityScale = 9.25f;
    public float _jumpForce = 32.5f;
    public float _jumpForwardForce = 12.5f;

    [Space]
    [Header("Wanderer Params")]
    public float _wanderingRadius = 45.5f;
    public float _wanderResetFloor = 2.5f;
    public float _wanderResetCeiling = 12.85f;
    public bool _wanderingPathfinder = true;
}
