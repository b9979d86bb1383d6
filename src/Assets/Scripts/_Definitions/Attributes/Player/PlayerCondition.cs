/// <summary>
/// Byte-backed player lifecycle state; the default value 0 is Connecting.
/// </summary>
public enum PlayerCondition : byte
{
    Connecting, Spawning, Active, Dead
}
