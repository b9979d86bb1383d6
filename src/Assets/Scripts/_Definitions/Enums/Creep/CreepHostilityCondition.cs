/// <summary>
/// Byte-backed creep attitude: Neutral, Hostile and Pack as values 0 to 2.
/// </summary>
public enum CreepHostilityCondition : byte
{
    Neutral, Hostile, Pack
}
