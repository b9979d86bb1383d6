/*
 * Serializable value struct holding a character's whole look: race tag, part IDs, voice pitch, dye
 * indexes, body shape weights, and hue, brightness, contrast and saturation values for body, hair
 * and misc parts.
 */
using Mirror;

[System.Serializable]
public struct PlayerAppearanceStruct
{
    // Appearance
    public string _setRaceTag;

    public int _eyeID;
    public int _mouthID;
    public int _hairStyleID;
    public int _earID;
    public int _tailID;
    public int _miscID;
    public bool _displayBoobs;
    public float _voicePitch;

    /// <summary>
    /// Each of these four slots has its own dye index: helm, chest, legs and cape.
    /// </summary>
    public int _helmDyeIndex;
    public int _chestDyeIndex;
    public int _legsDyeIndex;
    public int _capeDyeIndex;

    public float _headWidth;
    public float _muzzleWeight;

    /// <summary>
    /// Shape weights are plain floats, so a new struct starts every one of them at 0.
    /// </summary>
    public float _heightWeight;
    public float _widthWeight;
    public float _torsoWeight;
    public float _armWeight;
    public float _boobWeight;
    public float _bellyWeight;
    public float _bottomWeight;

    /// <summary>
    /// Body texture choice, followed by the four colour adjustment values applied to the body.
    /// </summary>
    public int _textureID;
    public float _bodyColorHue;
    public float _bodyColorBrightness;
    public float _bodyColorContrast;
    public float _bodyColorSaturation;

    public float _hairStyleHue;
    public float _hairStyleBrightness;
    public float _hairStyleContrast;
    public float _hairStyleSaturation;
    /// <summary>
    /// Flag stored beside the hair colour values; it does not clear them.
    /// </summary>
    public bool  _hairIsBodyColor;

    public float _miscHue;
    public float _miscBrightness;
    public float _miscContrast;
    public float _miscSaturation;
}
