/*
 * Drives the skills tab of the in-game menu. It shows skill points, allows loadout clearing only
 * in safe zones, and adds skill entries to the scroll list. Set_DragIconInfo starts a drag. Each
 * Handle_CellUpdate then moves the drag icon to the cursor while the left button is held, and on
 * release tries to assign the skill to the highlighted action bar slot through PlayerCasting.
 * Commands start a short command buffer that blocks repeats.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillsMenuCell : TabMenuCell
{
    [Header("Skills Cell")]
    //Counter for Skill Points
    [SerializeField] private Text _skillsCell_skillPointCounter = null;

    /// <summary>
    /// Should be removed by ActionBarManager when dragging has completed.
    /// </summary>
    public SkillStruct _skillStructDrag;

    //Clear Loadout Button
    [SerializeField] private Button _skillsCell_clearLoadoutButton = null;

    [Header("Skill Drag Icon")]
    /// <summary>
    /// Object activated when dragging skill over Action Slot UI.
    /// </summary>
    public GameObject _skillDragIconObject = null;

    /// <summary>
    /// Icon represents status of Skill being dragged out as a loadout.
    /// </summary>
    public RectTransform _skillDragIconRect = null;

    /// <summary>
    /// Skill Icon Sprite represents skill being dragged out as a loadout.
    /// </summary>
    public Image _skillDragIconSprite = null;

    /// <summary>
    /// Is dragging a skill icon out of Skill Cell Inventory?
    /// Set to false when mouse button release.
    /// </summary>
    public bool _isDraggingSkillIcon = false;

    [SerializeField] private Button _skillsCell_freelancerTab = null;
    [SerializeField] private Button _skillsCell_baseClassTab = null;
    [SerializeField] private Button _skillsCell_subClassTab = null;

    //Mid-Level Cell Function
    public override void Handle_CellUpdate()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        PlayerStats _mPlayerStat = Player._mainPlayer.GetComponent<PlayerStats>();
        _skillsCell_skillPointCounter.text = string.Format("{0}", _mPlayerStat._currentSkillPoints);
        // The button is clickable only in safe zones, and Clear_SkillLoadout checks the zone again
        // before sending anything.
        _skillsCell_clearLoadoutButton.interactable = Player._mainPlayer._playerZoneType == ZoneType.Safe;
        Handle_DragSkillIconControl();
    }

    /// <summary>
    /// When no drag is active, the icon is hidden. While the left button is held, the icon follows
    /// the cursor. On the first update after release, an assignment is attempted and the drag
    /// always ends.
    /// </summary>
    private void Handle_DragSkillIconControl()
    {
        PlayerCasting _pCast = Player._mainPlayer.GetComponent<PlayerCasting>();

        //Activate Drag Icon Object
        if (!_isDraggingSkillIcon)
        {
            _skillDragIconObject.SetActive(false);
            return;
        }
        else
        {
            _skillDragIconObject.SetActive(true);
            _skillDragIconObject.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            if (Input.GetMouseButton(0))
            {
                return;
            }

            // Releasing while casting cancels the drop and starts a buffer without assigning
            // anything.
            if (_pCast._isCasting)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Attune while Casting");
                _isDraggingSkillIcon = false;
                Init_CommandBuffer(.35f);
                return;
            }

            //Send Adding Loadout
            if (ActionBarManager._current._isHighlightingSlot && !_bufferCommandRequest)
            {
                //Reset Cooldowns, where the skill is assigned (a safe zone)
                if (Player._mainPlayer._playerZoneType == ZoneType.Safe)
                {
                    for (int i = 0; i < _pCast._skillCoolDowns.Length; i++)
                    {
                        _pCast._skillCoolDowns[i] = 0f;
                    }
                }

                // The new struct keeps the dragged skill's library index and rank, with the target
                // slot index taken from ActionBarManager.
                SkillStruct _tempSkillStruct = new SkillStruct
                {
                    _skillLibraryIndex = _skillStructDrag._skillLibraryIndex,
                    _loadoutIndex = ActionBarManager._current._currentHighlightedSlotIndex,
                    _rank =_skillStructDrag._rank,
                    _isAppliedToLoadout = true
                };

                _pCast.Cmd_AssignSkillToLoadout(_skillStructDrag._skillLibraryIndex, _tempSkillStruct);
                // The slot is made fully opaque and set to 0.35 scale locally right away, without
                // waiting for the command result.
                ActionBarManager._current._actionSlotTransforms[ActionBarManager._current._currentHighlightedSlotIndex].GetComponentInChildren<CanvasGroup>().alpha = 1.0f;
                ActionBarManager._current._actionSlotTransforms[ActionBarManager._current._currentHighlightedSlotIndex].localScale = new Vector2(.35f, .35f);
                Init_CommandBuffer(.35f);
            }

            _isDraggingSkillIcon = false;
        }
    }

    /// <summary>
    /// This sets only the sprite and the drag flag; _skillStructDrag must be set separately before
    /// release, because the drop reads it.
    /// </summary>
    public void Set_DragIconInfo(ScriptableSkill _scriptSkill)
    {
        _skillDragIconSprite.sprite = _scriptSkill._skillIcon;
        _isDraggingSkillIcon = true;
    }

    public void Clear_SkillLoadout()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        if (Player._mainPlayer._playerZoneType != ZoneType.Safe)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot clear Skills Here");
            return;
        }

        //Force Close
        if (_bufferCommandRequest)
        {
            return;
        }

        PlayerCasting _pCast = Player._mainPlayer.GetComponent<PlayerCasting>();

        //Send Command to De-Equip Skills
        bool _hasSkillToClear = false;

        // The loop stops at the first skill already in the loadout, which is enough to decide
        // whether to send the clear command.
        for (int i = 0; i < _pCast._playerSkillStructs.Count; i++)
        {
            if (_pCast._playerSkillStructs[i]._isAppliedToLoadout)
            {
                _hasSkillToClear = true;
                break;
            }
        }

        if (_hasSkillToClear)
        {
            _pCast.Cmd_ClearSkillLoadout();
        }
        else
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Empty Skill Loadout");
        }

        // The buffer starts whether or not the clear command was sent, so the error path is
        // throttled as well.
        Init_CommandBuffer(.35f);
    }

    public void Create_SkillListData(ScriptableSkill _scriptSkill, SkillStruct _skillStruct)
    {
        //Identify
        GameObject _listDataGO = Instantiate(_listDataObject_prefab);
        //Sort
        _listDataGO.transform.SetParent(_cell_ScrollViewContent);
        _listDataGO.transform.localScale = Vector3.one;
        _listDataGO.transform.position = Vector3.zero;
        //Cache
        SkillListDataEntry _skillListEntry = _listDataGO.GetComponent<SkillListDataEntry>();
        _skillListEntry._scriptSkill = _scriptSkill;
        _skillListEntry._skillStruct = _skillStruct;
        _listDataEntries.Add(_skillListEntry);
    }
}
