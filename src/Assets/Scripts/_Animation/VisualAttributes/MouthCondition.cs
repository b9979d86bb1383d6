/// <summary>
/// Byte-backed mouth expression list; Closed is 0 and therefore the default value.
/// </summary>
public enum MouthCondition : byte
{
    Closed, Open, Hurt, Happy, Pissed,
}
