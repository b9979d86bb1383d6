/*
 * Weapon type asset shared by weapons: a display name, a DamageType, which hand holds it with
 * per-hand indices, and whether it is sheathed on the hip or the back with their indices and a
 * sheathe clip handle string.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "weaponType_", menuName = "ScriptableObjects/Item/Equipment/Weapon Type", order = 1)]
public class ScriptableWeaponType : ScriptableObject
{
	[Header("Weapon Type Info")]
	public string _weaponTypeName;

	public DamageType _combatType;

	[Header("Held Display")]
	public bool _rightHandWeapon;

	public int _rightHandWeaponindex;

	public int _leftHandWeaponIndex;

	[Header("Sheathed Display")]
	public bool _heldOnHip;

	public int _hipWeaponIndex;

	public int _backWeaponIndex;

	public string _weaponTypeSheatheClipHandle;
}
