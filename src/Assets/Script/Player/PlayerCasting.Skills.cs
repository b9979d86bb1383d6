/*
 * Keeps the skill list in step between server and clients. On the server,
 * Server_ApplySkillsProfile fills the networked _syncSkills list. Mirror replays each change
 * through OnSkillsUpdated into _playerSkillStructs. For the local player, LateUpdate then rebuilds
 * the tab menu's skills entries from that list, using _skillLibrary to find each skill.
 */
using Mirror;
using UnityEngine;

[System.Serializable]
public class PlayerCasting_SkillsProfile
{
	public SkillStruct[] _skillStructs;
}
[System.Serializable]
public class SkillLoadOutSlot
{
	public ScriptableSkill _scriptSkill;
	public SkillStruct _skillStruct;
}

public partial class PlayerCasting
{
	// keeps _playerSkillStructs in step with _syncSkills, and the local player's skills cell entries with them.
	void OnSkillsUpdated(SyncList<SkillStruct>.Operation _op, int _index, SkillStruct _oldSkill, SkillStruct _newSkill)
	{
		switch (_op)
		{
			case SyncList<SkillStruct>.Operation.OP_ADD:
				_playerSkillStructs.Add(_newSkill);
				break;
			case SyncList<SkillStruct>.Operation.OP_INSERT:
				_playerSkillStructs.Insert(_index, _newSkill);
				break;
			case SyncList<SkillStruct>.Operation.OP_SET:
				_playerSkillStructs[_index] = _newSkill;
				// A set keeps the count unchanged, so LateUpdate would not rebuild the list; the
				// matching entry is updated in place instead. The bounds check covers entries not
				// built yet.
				if (isLocalPlayer && TabMenu._current && TabMenu._current._skillsCell && _index < TabMenu._current._skillsCell._listDataEntries.Count)
				{
					((SkillListDataEntry)TabMenu._current._skillsCell._listDataEntries[_index])._skillStruct = _newSkill;
				}
				break;
			case SyncList<SkillStruct>.Operation.OP_REMOVEAT:
				_playerSkillStructs.RemoveAt(_index);
				break;
			case SyncList<SkillStruct>.Operation.OP_CLEAR:
				_playerSkillStructs.Clear();
				break;
		}
	}

	// builds the local player's skills cell entries, one per skill, whenever their count is off (added skills, or the tab menu cleared its lists).
	void LateUpdate()
	{
		if (!isLocalPlayer || !TabMenu._current || !TabMenu._current._skillsCell) return;

		SkillsMenuCell _skillsCell = TabMenu._current._skillsCell;
		if (_skillsCell._listDataEntries.Count == _playerSkillStructs.Count) return;

		// The entries are cleared and rebuilt in _playerSkillStructs order, so entry i matches
		// sync index i, which the OP_SET branch relies on.
		_skillsCell.Clear_ListData();
		for (int _i = 0; _i < _playerSkillStructs.Count; _i++)
		{
			_skillsCell.Create_SkillListData(_skillLibrary[_playerSkillStructs[_i]._skillLibraryIndex], _playerSkillStructs[_i]);
		}
	}

	[Server]
	public void Server_ApplySkillsProfile(ScriptablePlayerRace _scriptRace, PlayerCasting_SkillsProfile _skillsProfile)
	{
		// The library is built here and on the owning client before the loop, because its Count
		// sets how many skills get added.
		Init_SkillLibrary(_scriptRace, null, null);
		Target_Client_InitSkillLibrary(_scriptRace._raceName, string.Empty, string.Empty);

		SkillStruct[] _savedSkills = _skillsProfile._skillStructs;
		for (int _i = 0; _i < _skillLibrary.Count; _i++)
		{
			// Example: with 5 library skills and 3 saved, indices 0 to 2 come from the save and
			// indices 3 and 4 get new rank 0 entries with no loadout slot (-1). Any saved entries
			// past the library count are dropped.
			_syncSkills.Add(_i < _savedSkills.Length ? _savedSkills[_i] : new SkillStruct { _skillLibraryIndex = _i, _rank = 0, _loadoutIndex = -1 });
		}
	}
}
