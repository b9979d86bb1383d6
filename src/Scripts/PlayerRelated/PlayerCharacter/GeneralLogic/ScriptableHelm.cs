/*
 * Armor asset for the head slot: a helm index plus flags for helm hair display and hiding hair or
 * ears.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "helm_", menuName = "ScriptableObjects/Item/Equipment/Helm", order = 1)]
public class ScriptableHelm : ScriptableArmor
{
	[Header("Helm Display")]
	public int _helmIndex;

	public bool _useHelmHairDisplay;

	public bool _hideHair;

	public bool _hideEars;
}
