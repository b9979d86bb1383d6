/*
 * Drives a player's skills over Mirror networking: the skill library, the six-slot ability bar and
 * the cast cycle. Per-skill rank and slot assignment live in _syncSkills, which server commands
 * write by library index, while Iterate_SkillLoadout rebuilds the slot array every frame from
 * _playerSkillStructs. A cast starts on the owning client (key press, local checks, global
 * cooldown), is checked again in Cmd_InitSkill, then advances each frame in Handle_ChannelCasting
 * until the rank's cast time is reached. Server_CastSkill then runs the skill, starts its cooldown
 * and mirrors the result to clients. Interrupted and completed casts both end in
 * Reset_CastConditions, which clears the shared cast state.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class PlayerCasting : NetworkBehaviour
{
    /// <summary>
    /// Filled only by Apply_ToSkillProfile, which copies _playerSkillStructs into it on the local
    /// player.
    /// </summary>
    [HideInInspector] public PlayerCasting_SkillsProfile _playerCastProfile;

    #region Main Functions

    /// <summary>
    /// Sibling components on the same GameObject, looked up once in Awake; the methods below use
    /// them without null checks.
    /// </summary>
    private Player                  _player         = null;
    private StatusEntity            _pStatus        = null;
    private PlayerCombat	        _pCombat 		= null;
    private PlayerStats             _pStats         = null;
    private PlayerMove              _pMove          = null;
    private PlayerTargeting         _pTargeting     = null;
    private PlayerVisual            _pVisual        = null;

    /// <summary>
    /// A skill's position in this list is its library index, the number stored in
    /// SkillStruct._skillLibraryIndex and used to index _syncSkills.
    /// </summary>
    public List<ScriptableSkill>    _skillLibrary   = new List<ScriptableSkill>();

    [Header("Player Caster Loadout")]
    public SkillLoadOutSlot[]       _skillLoadoutSlots  = new SkillLoadOutSlot[6];    
    public ScriptableSkill          _currentCastSkill   = null;
    /// <summary>
    /// Slot whose cooldown starts when the cast completes; a recall cast leaves the last slot value
    /// here, and the recall branch does not use it.
    /// </summary>
    public int                      _currentCoolDownIndex   = 0;
    /// <summary>
    /// Zero-based index into _skillRanks, i.e. the stored rank minus one, so rank 2 reads
    /// _skillRanks[1].
    /// </summary>
    public int                      _currentCastRank    = 0;
    public bool                     _isCasting          = false;
    /// <summary>
    /// Set once an interrupt command is sent, so at most one is sent per cast; cleared in
    /// Reset_CastConditions.
    /// </summary>
    bool                            _initCastInterruptInput = false;
    /// <summary>
    /// Seconds spent channelling the current cast.
    /// </summary>
    public float                    _castTimer          = 0.0f;

    [Header("Recall Skill")]
    public ScriptableSkill          _recallSkill        = null;
    public float                    _recallCurrentCooldown  = 0.0f;

    [Header("Casting Effect")]
    public PlayerCastEffect         _playerCastEffect   = null;

    [Header("Skill Cooldown")]
    public  float                   _globalCooldown     = 0.25f;
    public  float                   _cooldownTimer      = 0.0f;
    /// <summary>
    /// Recomputed each frame from _cooldownTimer; Check_ConditionToCast refuses casts while it is
    /// true.
    /// </summary>
    public  bool                    _underGlobalCooldown= false;
    /// <summary>
    /// Seconds left per loadout slot.
    /// </summary>
    public  float[]                 _skillCoolDowns     = new float[6];


    [Header("Player Casting Profile / Sync")]
    public List<SkillStruct>        _playerSkillStructs = new List<SkillStruct>();
    /// <summary>
    /// Per-skill state indexed by library index, written here only from server commands through the
    /// indexer so Mirror records each change.
    /// </summary>
    public readonly  SyncList<SkillStruct> _syncSkills  = new SyncList<SkillStruct>();
    /// <summary>
    /// Registers the SyncList with Mirror so its contents are serialized with this behaviour.
    /// </summary>
    public PlayerCasting() => InitSyncObject(_syncSkills);

    private void Awake()
    {
        _player     = GetComponent<Player>();
        _pStatus    = GetComponent<StatusEntity>();
        _pCombat    = GetComponent<PlayerCombat>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _pVisual    = GetComponent<PlayerVisual>();
        _pStats     = GetComponent<PlayerStats>();
        _pMove      = GetComponent<PlayerMove>();
    }

    /// <summary>
    /// Appends the general skills first, then the racial ones, so with 4 general and 2 racial
    /// skills the racial ones get library indices 4 and 5. The list is only appended to; calling
    /// this twice gives duplicate entries and shifted indices.
    /// </summary>
    public void Init_SkillLibrary(ScriptablePlayerRace _scriptRace, ScriptablePlayerBaseClass _scriptBaseClass, ScriptablePlayerSubClass _scriptSubClass)
    {
        StatLogics _statLogics = GameManager._current._statLogics;

        //Add General Freelancer Skills

        for (int _i = 0; _i < _statLogics._freelancerGeneralSkills.Length; _i++)
        {
            _skillLibrary.Add(_statLogics._freelancerGeneralSkills[_i]);
        }

        //Add Racial Skills

        for (int _i = 0; _i < _scriptRace._racialFreelancerSkills.Length; _i++)
        {
            _skillLibrary.Add(_scriptRace._racialFreelancerSkills[_i]);
        }

    }

    [Mirror.TargetRpc]
    public void Target_Client_InitSkillLibrary(string _raceTag, string _classTag, string _subClassTag)
    {
        // On a host this instance is also the server, so returning keeps the client path from
        // appending to the same library.
        if (isServer == true) { return; }

        // The race asset is resolved locally from its tag, so the same race gives the same library
        // order on this client.
        ScriptablePlayerRace _scriptRace            = GameManager._current.LocateRace(_raceTag);
       
        Init_SkillLibrary(_scriptRace, null, null);
    }

    [Mirror.ClientCallback]
    public void             Apply_ToSkillProfile()
    {
        if (NetworkClient.active == false) { return; }

        if (isLocalPlayer == false) { return; }

       // ToArray gives the profile its own array, so later changes to the list do not show in it
       // until this is called again.
       _playerCastProfile._skillStructs = _playerSkillStructs.ToArray();
    }

    #endregion


    #region My Input
    /// <summary>
    /// Raises the skill at library index _index by one rank and spends one point. Example: a skill
    /// with 3 ranks already at rank 3 gives _tRank 4 &gt; 3, so it returns with no point spent; at
    /// rank 0 it becomes rank 1 and is also placed on the bar.
    /// </summary>
    [Command] public void Cmd_UpgradeSkillRank(int _index)
    {
        if (_pStats._currentSkillPoints <= 0) { return; }       //<Check if the player has any skill points instead of checking from UI>

        ScriptableSkill _skill  = _skillLibrary[_index];    
        int             _tRank  = _playerSkillStructs[_index]._rank;

        _tRank                 += 1;
        if (_tRank > _skill._skillRanks.Length)                 //<If _rank Exceeds the active skill ranks, return out>
        {
            return;
        }

        // Built as a fresh copy and assigned back whole, since a change goes to clients only
        // through the SyncList indexer.
        SkillStruct     _toSyncSkillData = new SkillStruct
        {
            _skillLibraryIndex  = _playerSkillStructs[_index]._skillLibraryIndex,
            _rank               = _tRank,
            _loadoutIndex       = _playerSkillStructs[_index]._loadoutIndex,
            _isAppliedToLoadout = _playerSkillStructs[_index]._isAppliedToLoadout
        };

        //<If A Skill Has it's Ranks upgraded from 0 -> 1, Automatically Add it to the ability bar>
        if (_tRank == 1)
        {
            // Uses the server's slot array and stops at the first empty slot; if all six are
            // filled, the skill keeps its old loadout fields and stays off the bar.
            for (int _i = 0; _i < _skillLoadoutSlots.Length; _i++)
            {
                if (_skillLoadoutSlots[_i]._scriptSkill == null)
                {
                    _toSyncSkillData._loadoutIndex       = _i;
                    _toSyncSkillData._isAppliedToLoadout = true;
                    Target_GlowActionBarIcon(_i);
                    break;
                }
            }            
        }

        _syncSkills[_index] = _toSyncSkillData;

        // Written through the Network_ property so the change is synced; the check at the top
        // keeps the result from going below zero.
        _pStats.Network_currentSkillPoints = _pStats._currentSkillPoints - 1;
    }


    /// <summary>
    /// Only in a Safe zone. The library index and rank from the client are replaced with the
    /// server's, so a client can only place a skill it has ranked, at the rank it holds.
    /// </summary>
    [Command] public void Cmd_AssignSkillToLoadout(int _libIndex, SkillStruct _newSkillStruct)
    {
        if (_player._playerZoneType != ZoneType.Safe) { return; }

        //<Only A Ranked Skill Of The Library, Into A Slot Of The Ability Bar, At The Rank The Server Holds>
        if (_libIndex < 0 || _libIndex >= _syncSkills.Count || _syncSkills[_libIndex]._rank <= 0 ||
            _newSkillStruct._loadoutIndex < 0 || _newSkillStruct._loadoutIndex >= _skillLoadoutSlots.Length) { return; }

        _newSkillStruct._skillLibraryIndex  = _libIndex;
        _newSkillStruct._rank               = _syncSkills[_libIndex]._rank;

        // Unassigns a different skill already sitting in the target slot (slot -1, not applied),
        // leaving that slot to the new skill; only the first match is cleared. The _scriptSkill
        // check keeps emptied slots, whose default struct reads library index 0 and slot 0, from
        // matching.
        for (int _i = 0; _i < _skillLoadoutSlots.Length; _i++)
        {
            if (_skillLoadoutSlots[_i]._skillStruct._skillLibraryIndex != _libIndex &&
                _skillLoadoutSlots[_i]._skillStruct._isAppliedToLoadout == true &&
                _skillLoadoutSlots[_i]._skillStruct._loadoutIndex == _newSkillStruct._loadoutIndex &&
                _skillLoadoutSlots[_i]._scriptSkill != null)
            {
                SkillStruct _toSyncSkillDataTwo = new SkillStruct
                {
                    _skillLibraryIndex  = _skillLoadoutSlots[_i]._skillStruct._skillLibraryIndex,
                    _rank               = _skillLoadoutSlots[_i]._skillStruct._rank,
                    _loadoutIndex       = -1,
                    _isAppliedToLoadout = false
                };

                //Clear Single Skill Registry
                _syncSkills[_skillLoadoutSlots[_i]._skillStruct._skillLibraryIndex] = _toSyncSkillDataTwo;

                break;
            }
        }
        _syncSkills[_libIndex] = _newSkillStruct;
    }

    [Mirror.TargetRpc]
    void Target_GlowActionBarIcon(int _index)
    {
        // Indexes ActionBarManager's slot transforms by loadout index, so _index must be within 0
        // to 5.
        ActionBarManager._current._actionSlotTransforms[_index].GetComponentInChildren<CanvasGroup>().alpha  = 1.0f;
        ActionBarManager._current._actionSlotTransforms[_index].localScale = new Vector2(0.35f, 0.35f);      
    }

    /// <summary>
    /// Only in a Safe zone: zeroes the server's cooldown for every skill on the bar and unassigns
    /// each applied skill while keeping its rank, then tells the owning client to empty its bar.
    /// </summary>
    [Command] public void Cmd_ClearSkillLoadout()
    {
        if (_player._playerZoneType != ZoneType.Safe) { return; }

        for (int _i = 0; _i < _syncSkills.Count; _i++)
        {
            //Clear Cooldowns - Condition 1 | Has Been Applied On Ability Bar

            if (_syncSkills[_i]._loadoutIndex >= 0 && _skillCoolDowns[_syncSkills[_i]._loadoutIndex] > 0.0f)
            {
                _skillCoolDowns[_syncSkills[_i]._loadoutIndex] = 0.0f;
            }

            //Clear Single Skill Registry - Condition 2

            if (_syncSkills[_i]._isAppliedToLoadout == true)
            {
                SkillStruct _toSyncSkillDataTwo = new SkillStruct
                {
                    _skillLibraryIndex  = _syncSkills[_i]._skillLibraryIndex,
                    _loadoutIndex       = -1,
                    _rank               = _syncSkills[_i]._rank,
                    _isAppliedToLoadout = false
                };
                _syncSkills[_i] = _toSyncSkillDataTwo;
            }
        }

        //Update Client
        Target_ClearSkillLoadout();
    }

    /// <summary>
    /// Empties the owner's local slot array. On a remote client the server's cooldown reset does
    /// not reach this array, so slots whose local cooldown is still running are skipped here.
    /// </summary>
    [Mirror.TargetRpc] public void Target_ClearSkillLoadout()
    {
        for (int _i = 0; _i < _skillLoadoutSlots.Length; _i++)
        {
            if (_skillLoadoutSlots[_i]._scriptSkill == null) { continue; }

            //Skip Clear When CoolDown Is Not 0
            if (_skillCoolDowns[_i] > 0.0f) { continue; }


            _skillLoadoutSlots[_i]._scriptSkill  = null;
            _skillLoadoutSlots[_i]._skillStruct  = new SkillStruct();

            ActionBarManager._current._actionSlotTransforms[_i].GetComponentInChildren<CanvasGroup>().alpha  = 1.0f;
            ActionBarManager._current._actionSlotTransforms[_i].localScale = new Vector2(0.35f, 0.35f);                    
        }
    }

    /// <summary>
    /// Rebuilds slot contents from _playerSkillStructs each frame, on the server and on the owning
    /// client.
    /// </summary>
    void Iterate_SkillLoadout()
    {
        // Other players' copies on a client have no loadout to rebuild.
        if (isClientOnly == true && isLocalPlayer == false) { return; }

        for (int _i = 0; _i < _playerSkillStructs.Count; _i++)
        {
            if (_playerSkillStructs[_i]._isAppliedToLoadout == true)
            {
                _skillLoadoutSlots[_playerSkillStructs[_i]._loadoutIndex]._scriptSkill  = _skillLibrary[_playerSkillStructs[_i]._skillLibraryIndex];
                _skillLoadoutSlots[_playerSkillStructs[_i]._loadoutIndex]._skillStruct = _playerSkillStructs[_i];

                //Check Prior Assignments And Clear Them

                for (int _j = 0; _j < _skillLoadoutSlots.Length; _j++)
                {
                    if (_skillLoadoutSlots[_j]._skillStruct._skillLibraryIndex == _playerSkillStructs[_i]._skillLibraryIndex)
                    {
                        if (_playerSkillStructs[_i]._loadoutIndex != _skillLoadoutSlots[_j]._skillStruct._loadoutIndex)
                        {
                            _skillLoadoutSlots[_j]._scriptSkill                 = null;
                            _skillLoadoutSlots[_j]._skillStruct                  = new SkillStruct();
                        }
                    }
                }
            }
            else
            {
                // An unassigned skill with slot -1 is skipped; one that is not applied but still
                // carries a slot index empties that slot.
                if (_playerSkillStructs[_i]._loadoutIndex < 0) { continue; }

                _skillLoadoutSlots[_playerSkillStructs[_i]._loadoutIndex]._scriptSkill  = null;
                _skillLoadoutSlots[_playerSkillStructs[_i]._loadoutIndex]._skillStruct = new SkillStruct();
            }
        }

    }
    #endregion




    #region  Cast Skill
    /// <summary>
    /// Reads input only for the local player and only when not buffering, chatting or in UI.
    /// </summary>
    [Mirror.ClientCallback]
    public void Handle_SkillControl()
    {
        if (NetworkClient.active == false) { return; }

        if (_player.isLocalPlayer == false) { return; }

        if (_player._bufferingStatus == true) { return; }

        if (_player._inChat == true) { return; }

        if (_player._inUI == true) { return; }
        
        // Each key is tested on its own, so two keys in one frame both call Client_SelectSkill; if
        // the first cast starts, its global cooldown makes the second fail with "On Cooldown".
        if (Input.GetKeyDown(InputControlManager.current.actionBar_0)) Client_SelectSkill(0);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_1)) Client_SelectSkill(1);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_2)) Client_SelectSkill(2);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_3)) Client_SelectSkill(3);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_4)) Client_SelectSkill(4);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_5)) Client_SelectSkill(5);

        if (Input.GetKeyDown(KeyCode.T)) Client_CastRecall();
    }

    /// <summary>
    /// Tests in order and shows the first failure only. The empty-slot test comes first, so the
    /// mana test reads a rank only for a filled slot; stored rank 1 reads _skillRanks[0].
    /// </summary>
    [Mirror.ClientCallback]
    public void Client_SelectSkill(int _index)
    {
        if (NetworkClient.active == false) { return; }

        if (Check_ConditionToCast() == false) { return; }


        if (_skillLoadoutSlots[_index]._scriptSkill == null)
        {
            Prompt_SelectSkillError("No Skill");
        }
        else if (_skillCoolDowns[_index] > 0)
        {
            Prompt_SelectSkillError("On Cooldown");
        }
        else if (_skillLoadoutSlots[_index]._scriptSkill._requireTarget == true && !_pTargeting.Network_syncSelectedEntity)
        {
            Prompt_SelectSkillError("No Target");
        }
        else if (_pStatus._currentMana < _skillLoadoutSlots[_index]._scriptSkill._skillRanks[_skillLoadoutSlots[_index]._skillStruct._rank - 1]._manaCost)
        {
            Prompt_SelectSkillError("Not Enough Mana");
        }
        else
        {
            // Cast state is set locally before the server answers, so this client's channel timer
            // starts at once; Cmd_InitSkill checks everything again.
            _currentCastSkill      = _skillLoadoutSlots[_index]._scriptSkill;
            _currentCastRank       = _skillLoadoutSlots[_index]._skillStruct._rank - 1;
            _currentCoolDownIndex  = _index;

            Init_CastParams();

            // Lowers the animation speed modifier by the skill's _movementAnimSpeed;
            // Rpc_Client_InterruptCast adds 0.5 back on interrupt.
            _pVisual._movementAnimSpeedMod += (_skillLoadoutSlots[_index]._scriptSkill._movementAnimSpeed * -1.0f);
            // Sends the skill by name; the server resolves it with LocateSkill and recomputes the
            // rank from its own slot.
            Cmd_InitSkill(_skillLoadoutSlots[_index]._scriptSkill._skillName, _currentCastRank, _currentCoolDownIndex);
        }

    }


    /// <summary>
    /// Recall has its own cooldown, is refused in Safe zones and always casts at rank index 0.
    /// </summary>
    [Mirror.ClientCallback]
    void Client_CastRecall()
    {
        if (NetworkClient.active == false) { return; }

        if (Check_ConditionToCast() == false) { return; }


        if (_recallCurrentCooldown > 0)
        {
            Prompt_RecallError("On Cooldown");
        }
        else if (_player._playerZoneType == ZoneType.Safe)
        {
            Prompt_RecallError("Cannot recall Here");
        }
        else
        {
            _currentCastSkill      = _recallSkill;
            _currentCastRank       = 0;
            
            Init_CastParams();
            
            _pVisual._movementAnimSpeedMod += (_recallSkill._movementAnimSpeed * -1.0f);
            Cmd_InitSkill(_recallSkill._skillName, _currentCastRank, _currentCoolDownIndex);
        }
    }


    /// <summary>
    /// Starts the global cooldown on this client only; Handle_GlobalCoolDown counts it down.
    /// </summary>
    [Mirror.ClientCallback]
    void Init_CastParams()
    {
        if (NetworkClient.active == false) { return; }

        _isCasting              = true;
        _cooldownTimer          = _globalCooldown;
        _underGlobalCooldown    = true;
    }

    /// <summary>
    /// Checks run in a fixed order (dead, global cooldown, movement lock, climbing or ledge, not
    /// idle, charging) and the first failure shows its prompt.
    /// </summary>
    [Mirror.ClientCallback]
    bool Check_ConditionToCast()
    {
        if (NetworkClient.active == false) { return false; }

        if (_player._currentPlayerCondition == PlayerCondition.Dead)
        {
            Prompt_CastConditionError("You're Dead");
            return false;
        }

        if (_underGlobalCooldown == true)
        {
            Prompt_CastConditionError("On Cooldown");
            return false;
        }

        if (_pMove._movementLockType != MovementLockType.None)
        {
            Prompt_CastConditionError("Stunned");
            return false;
        }

        if (_pMove._currentMovementAction == MovementAction.Climbing || _pMove._currentMovementAction == MovementAction.OnLedge)
        {
            Prompt_CastConditionError("Busy");
            return false;
        }

        if (_player._currentPlayerAction != PlayerAction.Idle)
        {
            Prompt_CastConditionError("Not Ready");
            return false;
        }

        if (_pCombat._isChargingWeapon == true)
        {
            Prompt_CastConditionError("Busy");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs on the server and accepts only the recall or the skill actually in slot _cooldownIndex.
    /// The client's rank is replaced: a slot at rank 2 gives index 1, recall gives 0. Any failed
    /// check returns without starting a cast.
    /// </summary>
    [Command]
    public void Cmd_InitSkill(string _skillName, int _rank, int _cooldownIndex)
    {
        if (_player._currentPlayerAction != PlayerAction.Idle) { return; }

        ScriptableSkill _skill  = GameManager._current.LocateSkill(_skillName);
        if (_skill == null) 
        {
            return;
        }

        //<Only The Recall Or The Skill In That Loadout Slot, At The Slot's Rank, Off Cooldown And With The Mana For It>
        bool _isRecall  = _skill == _recallSkill;
        if (!_isRecall && (_cooldownIndex < 0 || _cooldownIndex >= _skillLoadoutSlots.Length || _skillLoadoutSlots[_cooldownIndex]._scriptSkill != _skill)) { return; }

        _rank           = _isRecall ? 0 : _skillLoadoutSlots[_cooldownIndex]._skillStruct._rank - 1;
        if ((_isRecall ? _recallCurrentCooldown : _skillCoolDowns[_cooldownIndex]) > 0 || _pStatus._currentMana < _skill._skillRanks[_rank]._manaCost) { return; }

        _currentCastRank         = _rank;
        _currentCoolDownIndex   = _cooldownIndex;

        // Setting Casting makes the idle check at the top reject another cast until
        // Server_CastSkill or Server_InterruptCast sets Idle again.
        _player.Network_currentPlayerAction  = PlayerAction.Casting;

        if (_skill._putawayWeapon == true)
        {
            _pCombat.Network_currentSheathCondition = WeaponSheathCondition.Sheathed;
        }

        // This command does not set _currentCastSkill; on a dedicated server that field is set
        // through Cast_Skill, which starts the channel timing in Handle_ChannelCasting.
        _skill.Init_SkillInput(_pStatus, _currentCastRank); 

        // Channel effect plays on every client, named so each resolves its own asset.
        Rpc_StartCastChannelEffect(_skillName);
    }

    [Mirror.ClientRpc]
    void Rpc_StartCastChannelEffect(string _skillName)
    {
        ScriptableSkill _skill  = GameManager._current.LocateSkill(_skillName);
        if (_skill == null) 
        {
            return;
        }

        _playerCastEffect.Play_ChannelEffect(_skill);
    }


    /// <summary>
    /// Server-only entry that makes Handle_ChannelCasting start counting this skill's cast time.
    /// </summary>
    [ServerCallback]
    public void     Cast_Skill(ScriptableSkill _skill)
    {
        if (NetworkServer.active == false) { return; }

        _currentCastSkill       = _skill;

        _isCasting              = true;

    }

    #endregion

    #region CastCooldown
    /// <summary>
    /// Runs every frame on every instance. _underGlobalCooldown is taken before the decrement, so
    /// it stays true through the frame in which the timer reaches 0; at 60 fps a 0.25 s cooldown
    /// lasts about 15 frames.
    /// </summary>
    void      Handle_GlobalCoolDown()
    {
        //Get Skill Global Cooldown From GameManager

        _globalCooldown         = GameManager._current._statLogics._skillGlobalCooldown;
        _underGlobalCooldown    = _cooldownTimer > 0;


        if (_underGlobalCooldown == true)
        {
            if (_cooldownTimer > 0)
            {
                _cooldownTimer -= Time.deltaTime;
            }
            
            if (_cooldownTimer <= 0)
            {
                _cooldownTimer = 0;
            }
        }

        // Mathf.Max keeps the recall cooldown from going below 0.
        _recallCurrentCooldown = Mathf.Max(0, _recallCurrentCooldown - Time.deltaTime);

        // Each slot counts down separately and is clamped at 0 once it passes it.
        for (int _i = 0; _i < _skillCoolDowns.Length; _i++)
        {
            if (_skillCoolDowns[_i] > 0)
            {
                _skillCoolDowns[_i] -= Time.deltaTime;
            }

            if (_skillCoolDowns[_i] < 0)
            {
                _skillCoolDowns[_i] = 0;
            }
        }
    }

    #endregion 
    
    #region Casting Related
    /// <summary>
    /// Runs on every copy of every player. The timer grows only while a cast skill is set and
    /// resets each frame _isCasting is false. With a 1.5 s cast time it takes about 90 frames at 60
    /// fps before Server_CastSkill runs; on clients that call returns at once, so client state
    /// waits for an RPC to reset it.
    /// </summary>
    void Handle_ChannelCasting()
    {

        if (_player._bufferingStatus == true) { return; }

        if (_isCasting == false)
        {
            _castTimer = 0;
        }
        
        if (_currentCastSkill != null)
        {
            //Raise Timer Up
            _castTimer += Time.deltaTime;
        }
        else
        {
            return;
        }

        //<Interrupt Casting Condition>

        if (_pStatus._currentHealth <= 0)
        {
            // Only the server acts on this; on clients Server_InterruptCast returns at once.
            Server_InterruptCast();
        }

        //<Raising Delay Cast Timer>

        if (_castTimer < 0)
        {
            _castTimer = 0;
        }

        // _currentCastRank indexes the rank's cast time, so it must be a valid zero-based rank for
        // this skill.
        if (_currentCastSkill && _castTimer < _currentCastSkill._skillRanks[_currentCastRank]._castTime)
        {
            Handle_CastingControl();
        }
        else
        {
            Server_CastSkill();
        }
    }

    /// <summary>
    /// Owning client only, and only until one interrupt is sent for the current cast.
    /// </summary>
    [Mirror.ClientCallback]
    void        Handle_CastingControl()
    {
        if (NetworkClient.active == false) { return; }

        if (isLocalPlayer == false) { return; }

        if (_initCastInterruptInput == true)
        {
            return;
        }

        InputControlManager _ICM = InputControlManager.current;

        // Attack, dash, interact or right mouse count as interrupt keys, ignored while the player
        // is in UI.
        bool _interruptKeyDown = Input.GetKeyDown(_ICM.attack) || Input.GetKeyDown(_ICM.dash) || Input.GetKeyDown(_ICM.interact) || Input.GetKeyDown(KeyCode.Mouse1);
        bool _hasHit = _interruptKeyDown && !_player._inUI;

        //<Currently only Register Mouse Input as Interrupt>
        if (_ICM.axisType == AnalogAxisType.Axis_Mouse & _hasHit == true)
        {
            Cmd_InitCastInterrupt();
            _initCastInterruptInput     = true;
        }
    }

    [Command]
    public void Cmd_InitCastInterrupt()
    {
        Server_InterruptCast();
    }

    [ServerCallback]
    public void Server_InterruptCast()
    {  
        if (NetworkServer.active == false) { return; }
        
        // Setting Idle first lets Cmd_InitSkill accept a new cast after the interrupt.
        _player.Network_currentPlayerAction = PlayerAction.Idle;
        
        Rpc_Client_InterruptCast();

        Reset_CastConditions();
    }

    /// <summary>
    /// Only the owner gets the prompt and undoes the cast's movement changes; every copy fades out
    /// the animation, plays the interrupt effect and clears its cast state.
    /// </summary>
    [Mirror.ClientRpc]
    void  Rpc_Client_InterruptCast()
    {
        if (isLocalPlayer == true)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Interrupted");  

            _pVisual._movementAnimSpeedMod  += 0.5f;
            _pMove._currentRevUpSpeed       = 0.0f;               
        }

        _pVisual.Local_CrossFadeAnim("Empty", 0.12f, 9);

        _playerCastEffect.Play_InterruptEffect();

        Reset_CastConditions();
    }

    /// <summary>
    /// Ends the channel: runs the skill, sets Idle, starts its cooldown from the rank's _coolDown
    /// (recall into _recallCurrentCooldown, others into the slot), then mirrors it to clients.
    /// Example: a rank with _coolDown 8 in slot 2 sets _skillCoolDowns[2] to 8.
    /// </summary>
    [ServerCallback]
    public void     Server_CastSkill()
    {
        if (NetworkServer.active == false) { return; }

        if (_currentCastSkill == null) 
        {
            Debug.Log("Cast Skill Is Null");
            return; 
        }

        _player.Network_currentPlayerAction = PlayerAction.Idle;

        _currentCastSkill.Init_SkillBehavior(_pStatus, _currentCastRank);
        _playerCastEffect.Play_CastEffect();

        if (_currentCastSkill == _recallSkill) _recallCurrentCooldown = _currentCastSkill._skillRanks[_currentCastRank]._coolDown;
        else _skillCoolDowns[_currentCoolDownIndex] = _currentCastSkill._skillRanks[_currentCastRank]._coolDown;

        Rpc_Client_CastSkill(_currentCastSkill._skillName, _currentCastRank, _currentCoolDownIndex);

        Reset_CastConditions();
    }

    [Mirror.ClientRpc]
    void Rpc_Client_CastSkill(string _skillName, int _rankValue, int _cooldownIndex)
    {
        // On a host the server branch has already run the skill and set the cooldown on this same
        // object; running it again would apply the skill twice.
        if (isServer == true) { return; }

        ScriptableSkill _skill  = GameManager._current.LocateSkill(_skillName);
        if (_skill == null)
        {
            return;
        }

        _skill.Init_SkillBehavior(_pStatus, _rankValue);
        _playerCastEffect.Play_CastEffect();

        if (_skill == _recallSkill) _recallCurrentCooldown = _skill._skillRanks[_rankValue]._coolDown;
        else _skillCoolDowns[_cooldownIndex] = _skill._skillRanks[_rankValue]._coolDown;

        Reset_CastConditions();
    }

    /// <summary>
    /// Shared end of every cast; clearing _currentCastSkill stops the timer in
    /// Handle_ChannelCasting.
    /// </summary>
    void      Reset_CastConditions()
    {
        _initCastInterruptInput   = false;
        _playerCastEffect.Stop_ChannelEffect();
        _currentCastSkill         = null;
        _isCasting                = false;
        _castTimer                = 0;
    }

    #endregion


    void Start()
    {
        // Items already in the list before this subscription raise no callback, so the loop
        // replays each one as an add with a default old value.
        _syncSkills.Callback += OnSkillsUpdated;    

        //<Backforce Skill Update>   
        for (int _i = 0; _i < _syncSkills.Count; _i++)
        {
            OnSkillsUpdated(SyncList<SkillStruct>.Operation.OP_ADD, _i, new SkillStruct(), _syncSkills[_i]);
        }    
    }
    /// <summary>
    /// Order matters: the loadout is rebuilt before input reads it, and the channel runs before
    /// cooldowns tick.
    /// </summary>
    void Update()
    {
        Iterate_SkillLoadout();
        Handle_SkillControl();

        Handle_ChannelCasting();
        Handle_GlobalCoolDown();

        // Holds the owner's movement rev-up at the skill's slowed value every frame the server
        // keeps the player in Casting.
        if (_player._currentPlayerAction == PlayerAction.Casting && _currentCastSkill && isLocalPlayer == true)
        {
            _pMove._currentRevUpSpeed = _currentCastSkill._movementSpeedDecrease;
        }
    }

    #region Log
    internal static void Prompt_SelectSkillError(string _errorString)
    {
        // A null message is shown as an empty string.
        ErrorPromptTextManager.current.Init_ErrorPrompt(_errorString ?? "");
    }
    internal static void Prompt_RecallError(string _errorString)
    {
        ErrorPromptTextManager.current.Init_ErrorPrompt(_errorString ?? "");
    }
    internal static void Prompt_CastConditionError(string _errorString)
    {
        ErrorPromptTextManager.current.Init_ErrorPrompt(_errorString ?? "");
    }
    #endregion
}
