/// <summary>
/// Serializable record of a character's look: a race tag, chosen part indices, a display flag,
/// voice pitch, one dye index per armor slot, head and body shape weights, and hue, brightness,
/// contrast and saturation profiles for skin, hair and misc parts, with a flag tying hair to body
/// color.
/// </summary>
[System.Serializable]
public class PlayerAppearance_Profile
{
	public string _setRaceTag;

	public int _setTexture;
	public int _setEar;
	public int _setHairStyle;
	public int _setMisc;
	public int _setEye;
	public int _setMouth;
	public int _setTail;
	public bool _displayBoobs;
	public float _voicePitch;

	public int _helmDyeIndex;
	public int _chestDyeIndex;
	public int _legsDyeIndex;
	public int _capeDyeIndex;

	public float _headWidth;
	public float _muzzleWeight;

	public float _heightWeight;
	public float _widthWeight;
	public float _torsoWeight;
	public float _armWeight;
	public float _bellyWeight;
	public float _boobWeight;
	public float _bottomWeight;

	public ColorAdjustShader_Profile _setSkinColorProfile;
	public ColorAdjustShader_Profile _hairColorProfile;
	public bool _hairIsBodyColor;
	public ColorAdjustShader_Profile _miscColorProfile;
}
