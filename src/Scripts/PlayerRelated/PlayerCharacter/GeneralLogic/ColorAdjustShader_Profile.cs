/// <summary>
/// Four serializable color adjustment floats, reused by appearance, armor, dyes and weapons.
/// </summary>
[System.Serializable]
public struct ColorAdjustShader_Profile
{
	public float _hue;
	public float _brightness;
	public float _contrast;
	public float _saturation;
}
