/// <summary>
/// Icon kinds; each enum name doubles as the aggro icon's animator state.
/// </summary>
public enum AggroIconType : byte
{
	Aggro,
	Awareness
}
