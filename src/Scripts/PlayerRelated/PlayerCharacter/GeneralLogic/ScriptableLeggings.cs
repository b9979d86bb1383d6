/*
 * Armor asset for the leg slot: flags for which leg parts get textured, and a boot cuff index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "legs_", menuName = "ScriptableObjects/Item/Equipment/Leggings", order = 1)]
public class ScriptableLeggings : ScriptableArmor
{
	[Header("Leggings Display")]
	public bool _textureUpperLegOnly;

	public bool _textureFeet;

	public int _bootCuffIndex;
}
