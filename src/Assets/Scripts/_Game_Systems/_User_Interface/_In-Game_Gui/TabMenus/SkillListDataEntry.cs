/*
 * Skill-list row that, each frame, copies its skill's current struct from the local player's
 * casting list and shows the skill's name and rank. It also sends rank upgrades to the server and
 * starts a drag for skills that have been learned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillListDataEntry : ListDataEntry, IPointerDownHandler
{
    [Header("Skill List Data Entry")]
    public ScriptableSkill _scriptSkill = null;
    public SkillStruct _skillStruct;
    [SerializeField] Text _skillRankText = null;

    void Update()
    {
        if (!Player._mainPlayer)
            return;

        // Entries are created in library order; keep the rank current.
        _dataID = _skillStruct._skillLibraryIndex;
        List<SkillStruct> _skillStructs = Player._mainPlayer.GetComponent<PlayerCasting>()._playerSkillStructs;
        // When the index is past the end of the list, the count check keeps the previous struct.
        if (_dataID < _skillStructs.Count) _skillStruct = _skillStructs[_dataID];

        _dataNameText.text = _scriptSkill._skillName;
        // A skill at rank 2 out of five ranks reads Rank 2 / 5.
        _skillRankText.text = $"Rank {_skillStruct._rank} / {_scriptSkill._skillRanks.Length}";
    }

    public void Init_UpgradeSkillRank()
    {
        Player._mainPlayer.GetComponent<PlayerCasting>().Cmd_UpgradeSkillRank(_skillStruct._skillLibraryIndex);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A skill at rank zero or below cannot be dragged; otherwise any pointer button starts the
        // drag.
        if (_skillStruct._rank <= 0)
            return;

        TabMenu._current._skillsCell._skillStructDrag = _skillStruct;
        TabMenu._current._skillsCell.Set_DragIconInfo(_scriptSkill);
    }
}
