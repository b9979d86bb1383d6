/// <summary>
/// Byte-backed current player action; Idle is 0 and so the default value.
/// </summary>
public enum PlayerAction : byte
{
    Idle, Attacking, Blocking, Casting, Interacting
}
