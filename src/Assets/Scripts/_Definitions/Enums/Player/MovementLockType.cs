/// <summary>
/// Byte-backed movement lock levels, from None at 0 to Hard_lock at 3.
/// </summary>
public enum MovementLockType : byte
{
    None, Soft_lock, Soft_lock_bounce, Hard_lock
}
