/*
 * Equipment asset for a weapon: its type, combat element, a damage range stored as a Vector2, and
 * display mesh, texture, color adjustment and trail colors.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "weapon_", menuName = "ScriptableObjects/Item/Equipment/Weapon", order = 1)]
public class ScriptableWeapon : ScriptableEquipment
{
	[Header("Weapon")]
	public ScriptableWeaponType weaponType;

	public ScriptableCombatElement _combatElement;

	public Vector2 _damageRange;

	[Header("Weapon Display")]
	public Mesh weaponMesh;

	public Texture weaponTexture;

	public ColorAdjustShader_Profile _textureColorAdjust;

	public Color[] trailColors = new Color[0];
}
