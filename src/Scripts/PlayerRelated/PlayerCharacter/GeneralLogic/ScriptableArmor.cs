/*
 * Equipment asset with an armor texture, a dye flag and a color adjustment; its constructor sets
 * _isArmor.
 */
using UnityEngine;

public class ScriptableArmor : ScriptableEquipment
{
	[Header("Armor Display")]
	public Texture _armorTexture;

	public bool _canDyeArmor;

	public ColorAdjustShader_Profile _colorAdjustParams;

	public ScriptableArmor() => _isArmor = true;
}
