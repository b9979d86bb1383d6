/// <summary>
/// Byte-backed movement action, eight values from Idle at 0 to OnLedge at 7.
/// </summary>
public enum MovementAction : byte
{
    Idle, Moving, Jumping, Dashing, JumpDashing, Falling, Climbing, OnLedge
}
