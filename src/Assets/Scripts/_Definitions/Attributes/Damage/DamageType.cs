/// <summary>
/// Byte-backed damage category: Physical is 0 and the default, Magical is 1.
/// </summary>
public enum DamageType : byte
{
    Physical,
    Magical
}
