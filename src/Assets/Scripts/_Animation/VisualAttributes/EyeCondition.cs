/// <summary>
/// Byte-backed eye expression list; Center is 0, so it is the default value.
/// </summary>
public enum EyeCondition : byte
{
    Center, Up, Down, Left, Right, Hurt, Happy, Pissed, Closed
}
