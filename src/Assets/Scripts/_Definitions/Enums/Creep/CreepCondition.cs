/// <summary>
/// Byte-backed creep state; Active is 0 and the default, Spawning is 2.
/// </summary>
public enum CreepCondition : byte
{
    Active, Dead, Spawning
}
