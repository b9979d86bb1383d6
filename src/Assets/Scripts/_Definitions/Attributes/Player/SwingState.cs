/// <summary>
/// Byte-backed combo step, Swing_One through Swing_Three as values 0 to 2.
/// </summary>
public enum SwingState : byte
{
    Swing_One, Swing_Two, Swing_Three
}
