/// <summary>
/// Byte-backed hit weight, ordered Light, Medium, Heavy as values 0 to 2.
/// </summary>
public enum DamageWeight : byte
{
    Light, Medium, Heavy
}
