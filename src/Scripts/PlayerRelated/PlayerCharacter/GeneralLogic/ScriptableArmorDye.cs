/*
 * Editor-created asset holding one color adjustment profile, listed by StatLogics as the default
 * and selectable dyes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "dye_", menuName = "ScriptableObjects/Item/Armor Dye", order = 1)]
public class ScriptableArmorDye : ScriptableObject
{
	[Header("Dye Params")]
	public ColorAdjustShader_Profile _dyeParams;
}
