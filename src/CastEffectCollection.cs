/*
 * Serializable set of a skill's channel effect and sound, ground-glyph texture, colour, angle,
 * intensity and spin speed, and its cast effect and sound; both pitches default to 1.
 */
using UnityEngine;

[System.Serializable]
public class CastEffectCollection
{
	[Header("Channel Effect")]
	public GameObject _chargeSkillEffect;

	public AudioClip _channelSound;

	public float _channelSoundPitch = 1f;

	[Header("Ground Glyph")]
	public Texture _channelGroundGlyphTexture;

	public Color _groundGlyphColor = Color.white;

	public float _groundGlyphSpotAngleSize;

	public float _groundGlyphIntensity;

	public float _channelGroundGlyphRotationSpeed;

	[Header("Cast Effect")]
	public GameObject _castSkillEffect;

	public AudioClip _castSound;

	public float _castSoundPitch = 1f;
}
