/// <summary>
/// Byte-backed versus mode: Pve is 0 and the default, Pvp is 1.
/// </summary>
public enum VersusCondition : byte
{
    Pve, Pvp
}
