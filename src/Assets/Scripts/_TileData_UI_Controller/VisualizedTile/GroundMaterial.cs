/// <summary>
/// GroundMaterial is int-backed with Basic as default; BlendMode is byte-backed: Multiply, Overlay,
/// Screen.
/// </summary>
public enum GroundMaterial
{
    Basic,
    Stone,
    Grass,
    Water,
    Wood,
}

public enum BlendMode : byte
{
    Multiply,
    Overlay,
    Screen
}
