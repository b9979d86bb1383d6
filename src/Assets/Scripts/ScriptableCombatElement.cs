/*
 * Asset that names a combat element and gives it an icon sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "element_", menuName = "ScriptableObjects/Combat/Combat Element", order = 1)]
public class ScriptableCombatElement : ScriptableObject
{
	[Header("Element Info")]
	public string _elementName;

	public Sprite _elementIcon;
}
