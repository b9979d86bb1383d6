/// <summary>
/// Byte-backed weapon state; Sheathed is 0 and therefore the default.
/// </summary>
public enum WeaponSheathCondition : byte
{
    Sheathed, Unsheathed
}
