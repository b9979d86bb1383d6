/// <summary>
/// Byte-backed list of four analog axis sources, valued 0 to 3 in declared order.
/// </summary>
public enum AnalogAxisType : byte
{
    Axis_Mouse, Axis_Xbox, Axis_Playstation, Axis_Misc
}
