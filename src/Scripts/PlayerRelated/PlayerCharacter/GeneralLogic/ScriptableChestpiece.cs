/*
 * Armor asset for the chest slot, created from the editor asset menu, holding display data only:
 * arm texturing and body flags, a collar mesh, robe skirt and arm cuff indices with their
 * textures, leg culling and override texture, and a shoulderpad mesh and texture placed according
 * to ShoulderPadDisplayType.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "chest_", menuName = "ScriptableObjects/Item/Equipment/Chestpiece", order = 1)]
public class ScriptableChestpiece : ScriptableArmor
{
	public enum ShoulderPadDisplayType
	{
		None,
		Both,
		Left,
		Right
	}

	[Header("Chestpiece Display")]
	public bool _textureArms;

	public bool _lockBoobs;

	public bool _disableJiggleBoobBones;

	public Mesh _neckCollarMesh;

	[Header("Robe Skirt / Legs")]
	public int _robeSkirtIndex;

	public Texture _robeSkirtTexture;

	public bool _cullUpperLegs;

	public Texture _legOverrideTexture;

	[Header("Arm Cuff")]
	public int _armCuffIndex;

	[Header("Shoulderpads")]
	public ShoulderPadDisplayType _shoulderPadDisplayType;

	public Mesh _shoulderpadMesh;

	public Texture _shoulderpadTexture;
}
