/// <summary>
/// Byte-backed weight state: None is 0 and so the default, Encumbered is 1.
/// </summary>
public enum WeightCondition : byte
{
    None, Encumbered
}
