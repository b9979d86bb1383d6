/*
 * Scene singleton holding the shared gravity constant, the stat logic and cached arrays of item,
 * race and skill assets. Each of the three Locate methods scans one array in order. It returns the
 * first non-null asset whose name equals the tag exactly, or null when none matches.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	public static GameManager _current;

	public static float _globalGravity = -30f;

	[Header("Stat Logics")]
	public StatLogics _statLogics;

	[Header("Cached Game Data")]
	public ScriptableItem[] _cachedScriptableItems = new ScriptableItem[0];

	public ScriptablePlayerRace[] _cachedScriptableRaces = new ScriptablePlayerRace[0];

	public ScriptableSkill[] _cachedScriptableSkills = new ScriptableSkill[0];

	private void Awake() { _current = this; }

	public ScriptableItem LocateItem(string _tag)
	{
		foreach (ScriptableItem _item in _cachedScriptableItems)
			if (_item && _item._itemName == _tag) return _item;

		return null;
	}

	public ScriptablePlayerRace LocateRace(string _tag)
	{
		foreach (ScriptablePlayerRace _race in _cachedScriptableRaces)
			if (_race && _race._raceName == _tag) return _race;

		return null;
	}

	public ScriptableSkill LocateSkill(string _tag)
	{
		foreach (ScriptableSkill _skill in _cachedScriptableSkills)
			if (_skill && _skill._skillName == _tag) return _skill;

		return null;
	}
}
