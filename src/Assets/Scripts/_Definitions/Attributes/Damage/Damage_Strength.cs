/// <summary>
/// Byte-backed strength scale: Weak 0, Normal 1, Strong 2; the default is Weak.
/// </summary>
public enum Damage_Strength : byte
{
    Weak, Normal, Strong
}
