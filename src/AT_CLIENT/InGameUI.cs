/*
 * Drives the local player's heads-up display every frame. While no local player exists, it blanks
 * the readouts and polls Player._mainPlayer. Once a player is found, it caches that player's
 * inventory, stats and status components and waits 1.45 seconds. After that it refreshes the name,
 * class and level, the health, mana and experience bars, a counting currency display, the zone
 * name card and the dungeon key icons. Visibility is kept in _displayUI, which Update turns into
 * canvas alpha. Other scripts reach the prompt and condition methods through the static _current
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Mirror;

public class InGameUI : MonoBehaviour
{
    // Script Accessor
    public static InGameUI _current { get; private set; }

    // Class Components
    private PlayerInventory _pInventory;
    private PlayerStats _pStats;
    private StatusEntity _playerStatus;

    // UI Colors
    [SerializeField]
    TMP_ColorGradient[] _zoneTypeGradients;

    // Player Health / Mana / Experience Bar Elements
    [SerializeField]
    Image _barFill_health;
    [SerializeField]
    Image _barFill_mana;
    [SerializeField]
    Image _barFill_experience;

    // Player Health / Mana / Experience Smoothness
    private float _healthFillAmount;
    private float _manaFillAmount;
    private float _expFillAmount;
    /* -------------------------------- */
    [HideInInspector]
    public int _currencyTally; // Currency Stats Buffer

    /* -------------------------- Initializers ------------------------------ */
    private void OnDisable()
    {
        _displayUI = false;
        _baseCanvasGroup.alpha = 0;
        _zoneTitleCanvasGroup.alpha = 0;
        _portalCaptionGroup.alpha = 0;
    }

    private void Awake()
    {
        // Instance reset at load-in
        if (_current == null)
        {
            _current = this;
        }
        else { Destroy(gameObject); } // If instance alraedy exists, auto-destroy cloned objects
    }
    /* ---------------------- Runtime Processors ---------------------------- */

    [SerializeField]
    Text fpsCounter = null;

    // (In-Game UI) Initializers
    [Header("In-Game UI Parameters")]
    [SerializeField]
    CanvasGroup _baseCanvasGroup = null;
    /// <summary>
    /// Wanted visibility of the base canvas; Handle_InGameUI and Load_BlankSlate write it and
    /// Update turns it into alpha each frame.
    /// </summary>
    private bool _displayUI = false;
    /// <summary>
    /// Checked with Unity's null test every frame to pick between the blank-slate path and the live
    /// path, so a destroyed player sends the HUD back to the blank slate and a new search.
    /// </summary>
    private Player _mainPlayer = null;
    /// <summary>
    /// True from Load_BlankSlate until Init_DisableInfoBuffer runs 1.45 s after the player is
    /// found; while true, Handle_InGameUI returns before writing player data or turning the HUD on.
    /// </summary>
    private bool _bufferPlayerInfo = true; // Prevents NPC stats from showing up on player UI
    // -------------------------------------------------------------------------
    // -------------------------- Draw Processes -------------------------------
    private void Update_FpsCounter()
    {
        // Uses the last frame's unscaled time, so time scale changes do not affect the reading; a
        // 0.02 s frame gives 50.
        float _currentFps = 1.0f / Time.unscaledDeltaTime;
        _currentFps = Mathf.RoundToInt(_currentFps);

        if (!NetworkClient.active) 
        {
            fpsCounter.text = $"FPS: {_currentFps}";
        }
        else 
        {
            // NetworkTime.rtt is in seconds, so multiplying by 1000 gives milliseconds, e.g. 0.045
            // becomes 45ms.
            fpsCounter.text = $"FPS: {_currentFps} | RTT: {System.Math.Round(NetworkTime.rtt * 1000f)}ms";
        }
    }
    // -------------------------------------------------------------------------
    private void Update()
    {
        // Visibility is applied before the player branch runs, so a change made by Handle_InGameUI
        // shows on the next frame; hiding also forces the zone title and portal caption to 0, and
        // they only come back when their own code raises them.
        if (_displayUI)
            _baseCanvasGroup.alpha = 1f;
        else
        {
            _baseCanvasGroup.alpha = 0;

            _zoneTitleCanvasGroup.alpha = 0;

            _portalCaptionGroup.alpha = 0;
        }

        // With no local player, the readouts are reset and the player is searched for again on
        // every frame until it appears; each of those frames also re-arms _bufferPlayerInfo.
        if (!_mainPlayer)
        {
            Load_BlankSlate();
            RefreshParams_LocatePlayer();

        }
        else
        {
            Handle_InGameUI();
            Update_FpsCounter();
        }
    }

    void RefreshParams_LocatePlayer()
    {
        // While locally executable main player cannot be found, refresh UI parameters

        if (Player._mainPlayer)
        {
            // Components are fetched once here and reused every frame afterward; the delayed
            // Invoke below is what eventually lets Handle_InGameUI past its buffer check.
            _mainPlayer = Player._mainPlayer;
            _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
            _pStats = _mainPlayer.GetComponent<PlayerStats>();

            // Player status
            _playerStatus = _mainPlayer.GetComponent<StatusEntity>();

            // Run timer for player UI data freeze
            Invoke(nameof(Init_DisableInfoBuffer), 1.45f);
            return;
        }
    }

    void Init_DisableInfoBuffer()
    {
        // Release player stat data share capabilities
        _bufferPlayerInfo = false;
    }

    /// <summary>
    /// Relocks the camera and clears _inUI, which makes the escape menu condition in
    /// Handle_InGameUI false on its next pass.
    /// </summary>
    public void Close_EscapeMenu()
    {
        CameraFunction._current.unlockedCamera = false;
        _mainPlayer._inUI = false;
    }

    /// <summary>
    /// Saves the profile before tearing the session down: a host (server active and client
    /// connected) stops both sides, a plain connected client only disconnects, and when neither
    /// holds only the save happens.
    /// </summary>
    public void Disonnect_Game()
    {
        // Game facility for host and player (servinging in-game administrative checks);
        ProfileDataManager._current.Save_ProfileData();

        if (NetworkServer.active && NetworkClient.isConnected)
            AtlyssNetworkManager._current.StopHost();
        else if (NetworkClient.isConnected) AtlyssNetworkManager._current.StopClient();
    }

    public void Init_SettingsMenu()
    {
        SettingsManager._current.Open_SettingsMenu();
    }

    /* ------------- Inquisitive Data -------------- */
    [Header("Escape Menu Tab")]
    [SerializeField]
    MenuElement _escapeMenuElement = null;
    /* -------------------- Subscene Name Card Slot --------------------------*/
    [Header("Subscene Name Card")]
    [SerializeField] TextMeshProUGUI _text_sceneCardName = null; // CurrentScene Name
    /// <summary>
    /// Assigned from outside; while non-null and the player is not buffering, Handle_InGameUI shows
    /// its map name and zone gradient and runs the zone title fade.
    /// </summary>
    [HideInInspector] public MapInstance _setInstance = null;
    /* ------------------------------------------------------------------------*/

    /* -------------------- Zone Name Prompt ---------------------------------*/
    [Header("Zone Name Prompt")]
    [SerializeField]
    CanvasGroup _zoneTitleCanvasGroup = null;
    [SerializeField]
    Text _text_zoneNameTitle = null;
    [SerializeField]
    Text _text_zoneNameSubtitle = null;
    /// <summary>
    /// Seconds left to hold the zone title; ZoneTitlePrompt sets it to 4.5 and Handle_InGameUI
    /// counts it down, fading the title in while it is positive and out once it reaches 0.
    /// </summary>
    float _zoneNameBuffer = 0;
    /* ------------------------------------------------------------------------*/
    /* -------------------- Portal Caption Prompt ---------------------------------*/
    [Header("Portal Caption Prompt")]
    [SerializeField]
    CanvasGroup _portalCaptionGroup = null;
    [SerializeField]
    Text _portalCaptionText = null;
    /* ------------------------------------------------------------------------*/
    /* ---------------------- Context Prompt Slot ---------------------------------- */
    [Header("Context Prompt")]
    [SerializeField]
    MenuElement _contextPromptElement = null;
    [SerializeField]
    Text _contextPromptText = null;
    [SerializeField]
    Text _interactKeyText = null;
    /* ---------------------- Current Player Slot ---------------------------------- */
    [Header("Player Info Cell")]
    [SerializeField]
    Text _text_mainPlayerNickname = null;
    [SerializeField]
    Text _text_mainPayerClassInfo = null;
    [SerializeField]
    Text _text_mainPlayerLevel = null;
    /* ---------------------- Sub Player Slot ---------------------------------- */
    [Header("Player Stats Cell")]
    [SerializeField]
    Text _text_currentHealthCounter = null;
    [SerializeField]
    Text _text_maxHealthCounter = null;
    [SerializeField]
    Text _text_currentManaCounter = null;
    [SerializeField]
    Text _text_maxManaCounter = null;
    [SerializeField]
    Text _text_experienceCounter = null;
    /* ------------------ Buffs / Conditions Slot ---------------------------- */
    [Header("Buffs / Conditions Cell")]
    [SerializeField]
    GameObject _conditionIconPrefab = null;
    [SerializeField]
    Transform _conditionIconContent = null;
    /// <summary>
    /// Each icon created by Add_ConditionListEntry is appended here in creation order.
    /// </summary>
    public List<ConditionListDataEntry> _conditionDataEntries = new();
    /* ------------------ Coin Counter Slot ------------------ */
    [Header("Bag Stats Cell")]
    [SerializeField]
    Text _text_currencyCounter = null;
    [SerializeField]
    float _currencyTallySpeed = .085f;

    /* ----------------- Key Slot ---------------------- */
    [Header("Dungeon Key Slots")]
    public MenuElement _dungeonKeySlotElement = null;
    public Image _rubyKeySlot = null;
    public Image _sapphireKeySlot = null;
    public Image _emeraldKeySlot = null;

    // -------------------------------------------------------------------------
    void Load_BlankSlate()
    {
        // Shows placeholder dashes and empty bars, zeroes the coin display and stops the tally
        // loop so it restarts from 0 once a player is found again; it runs every frame while there
        // is no local player.
        _text_mainPlayerNickname.text = "-";
        _text_mainPayerClassInfo.text = "-";

        _text_currentHealthCounter.text = "- / -";
        _text_currentManaCounter.text = "- / -";
        _text_experienceCounter.text = "- / -";

        _barFill_health.fillAmount = 0f;
        _barFill_mana.fillAmount = 0f;
        _barFill_experience.fillAmount = 0f;

        // String Value Reset
        _text_currencyCounter.text = "0";
        _currencyTally = 0;

        // Custom Value Reset
        _displayUI = false;
        // Re-arming the buffer holds a newly found player's data back until its own 1.45 s delay
        // has passed.
        _bufferPlayerInfo = true;

        if (IsInvoking(nameof(CurrencyTally)))
            CancelInvoke(nameof(CurrencyTally));
    }

    // UI Rendering Handler
    private void Handle_InGameUI()
    {
        // Without a GameManager nothing is drawn, and visibility keeps whatever value it last had.
        if (!GameManager._current) // Rendering halt by missing GameObject Reference
            return;

        // -------- Unentitled Global References
        GameManager _gm = GameManager._current;
        StatStruct _pStatStruct = _pStats._statStruct;

        // During the post-load delay the method stops here, so _displayUI stays false from
        // Load_BlankSlate and the HUD stays hidden.
        if (_bufferPlayerInfo)
            return;
        // -----------------------------------------------------------
        // Chat Window Bundle
        // -----------------------------------------------------------
        // Temporary UI Toggler
        if (SettingsManager._current._isOpen)
        {
            // While settings are open, the player is kept in UI mode with a free cursor and an
            // unlocked camera, and the escape menu and HUD are hidden. The return skips the rest
            // of the update, so bars and counters hold their values until settings close.
            _mainPlayer._inUI = true;
            CameraFunction._current.unlockedCamera = true;

            // Escape Menu Disabler
            _escapeMenuElement.isEnabled = false;
            _displayUI = false;

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            return;
        }
        else
        {
            // Outside settings, the HUD is shown unless a loading screen is up.
            if (LoadSceneManager._current._isLoadingScreen) { _displayUI = false; }
            else { _displayUI = true; }
        }

        // Tabmenu closure input listener (Experimental)
        if (Input.GetKeyDown(KeyCode.Escape))
            if (TabMenu._current._isOpen)
            {
                TabMenu._current.Close_TabMenu();
                CameraFunction._current.unlockedCamera = true;
            }

        // Escape Menu Conditional
        bool _escapeMenuEnabled = (_mainPlayer._inUI &&
            !TabMenu._current._isOpen &&
            !SettingsManager._current._isOpen &&
            !_mainPlayer._bufferingStatus &&
            !ZoneSelectionManager._current._isOpen);
        // Recomputed every frame: the escape menu shows only while the player is in UI mode and no
        // tab menu, settings menu, zone selection or buffering state is active.
        _escapeMenuElement.isEnabled = _escapeMenuEnabled;

        // --------- Current Player Info

        // Nickname
        _text_mainPlayerNickname.text = _mainPlayer._nickname;

        // Class String
        _text_mainPayerClassInfo.text = _pStats._baseClass ? _pStats._baseClass._baseClassName : _gm._statLogics._emptyClassName;

        //Level Integer 
        _text_mainPlayerLevel.text = $"{_pStats._currentLevel}";

        // -----------------

        //-------- Current Player
        Handle_PlayerBars(ref _gm, ref _pStatStruct);

        // If player is inside main menu
        if (Player._mainPlayer._bufferingStatus)
        {
            // Currency
            _currencyTally = _pInventory._currentCurrency;
            // While buffering, the tally is snapped to the balance so the counter does not count
            // up from 0, and the zone title is held hidden.
            _text_currencyCounter.text = $"{_pInventory._currentCurrency}";

            _zoneTitleCanvasGroup.alpha = 0; // Reset title display
        }

        // The tally loop is started once with no initial delay and keeps running until
        // Load_BlankSlate cancels it.
        if (!IsInvoking(nameof(CurrencyTally)))
            InvokeRepeating(nameof(CurrencyTally), 0, _currencyTallySpeed);

        // -----
        // Instance Name
        if (_setInstance != null)
            if (!Player._mainPlayer._bufferingStatus)
            {
                _text_sceneCardName.text = _setInstance._mapName ?? "";
                // The zone type's integer value selects the gradient, so each value must be a
                // valid index into _zoneTypeGradients.
                _text_sceneCardName.colorGradientPreset = _zoneTypeGradients[(int)_setInstance._zoneType];

                // Zone Title Decay
                if (_zoneNameBuffer > 0)
                {
                    _zoneNameBuffer -= Time.deltaTime;
                    // A factor of 8.5 × deltaTime closes about 14% of the remaining gap per frame
                    // at 60 FPS (8.5 × 0.0167); Mathf.Lerp clamps that factor, so alpha never
                    // passes 1.
                    _zoneTitleCanvasGroup.alpha = Mathf.Lerp(_zoneTitleCanvasGroup.alpha, 1f, 8.5f * Time.deltaTime);
                }
                // Checked separately rather than as an else, so the frame in which the buffer
                // crosses 0 already starts the fade out.
                if (_zoneNameBuffer <= 0)
                {
                    _zoneTitleCanvasGroup.alpha = Mathf.Lerp(_zoneTitleCanvasGroup.alpha, 0f, 8.5f * Time.deltaTime);
                }
            }
        // Dungeon Key Element Enabler
        _dungeonKeySlotElement.isEnabled = (Player._mainPlayer._playerZoneType == ZoneType.Dungeon);

        // Each key icon follows its flag every frame, so keys that are gained or used show up
        // without any extra call.
        _rubyKeySlot.gameObject.SetActive(Player._mainPlayer.GetComponent<PlayerDungeoneering>()._hasRubyKey);
        _sapphireKeySlot.gameObject.SetActive(Player._mainPlayer.GetComponent<PlayerDungeoneering>()._hasSapphireKey);
        _emeraldKeySlot.gameObject.SetActive(Player._mainPlayer.GetComponent<PlayerDungeoneering>()._hasEmeraldKey);

        // -------
    }

    // Super minimalist condition slot handle
    public void Add_ConditionListEntry(ConditionData _conditionData)
    {
        // Each call adds a new icon and list entry, even for a condition that is already listed.
        GameObject _setPrefab = Instantiate(_conditionIconPrefab);
        _setPrefab.transform.SetParent(_conditionIconContent);
        // SetParent keeps world position by default, so the icon is then placed at the world
        // origin explicitly.
        _setPrefab.transform.position = Vector3.zero;

        var _conditionEntry = _setPrefab.GetComponent<ConditionListDataEntry>();
        _conditionEntry._conditionData = _conditionData;

        // Listing the setPrefab GameObject so we can dispose it later when time's up
        _conditionDataEntries.Add(_conditionEntry);
    }
    // Healthbar and other minor player info handler
    void Handle_PlayerBars(ref GameManager _gm, ref StatStruct _pStatStruct)
    {
        Handle_HealthBar(ref _gm, ref _pStatStruct);
        Handle_ManaBar(ref _gm, ref _pStatStruct);
        Handle_ExperienceBar(ref _gm, ref _pStatStruct);
    }

    void Handle_HealthBar(ref GameManager _gm, ref StatStruct _pStatStruct)
    {
        // ** Small check so negative values wont appear on UI,
        // -- It also causes NaN errors
        int _healthText = _playerStatus._currentHealth;
        // The text is clamped into 0..max, e.g. -5 shows 0, and 120 with a max of 100 shows 100;
        // the bar below uses the unclamped value.
        if (!(_playerStatus._currentHealth > 0)) { _healthText = 0; }
        if (_healthText > _pStats._statStruct._maxHealth) { _healthText = _pStats._statStruct._maxHealth; }
        _text_currentHealthCounter.text = $"{_healthText}";
        // ---

        _text_maxHealthCounter.text = $"{_pStatStruct._maxHealth}";

        // Fill Bar Handle
        _healthFillAmount += (((float)_playerStatus._currentHealth / (float)_pStatStruct._maxHealth) - _healthFillAmount) * .200f;

        // The fill closes 20% of the gap per call, not scaled by deltaTime: heading toward 50/100
        // from 0, it goes 0.1, 0.18, 0.244. A 0/0 ratio gives NaN, which would stay in the running
        // value for good, so it is reset to 0.
        if (float.IsNaN(_healthFillAmount)) { _healthFillAmount = 0; }

        _barFill_health.fillAmount = _healthFillAmount;
    }

    void Handle_ManaBar(ref GameManager _gm, ref StatStruct _pStatStruct)
    {
        int _manaText = _playerStatus._currentMana;
        // Mana text is clamped only at 0, not at the maximum; the bar uses the same 20% smoothing
        // and NaN reset as health.
        if (!(_playerStatus._currentMana > 0)) { _manaText = 0; }

        _text_currentManaCounter.text = $"{_manaText}";
        // -----
        _text_maxManaCounter.text = $"{_pStatStruct._maxMana}";

        _manaFillAmount += ((float)_playerStatus._currentMana / (float)_pStatStruct._maxMana - _manaFillAmount) * .200f;

        if (float.IsNaN(_manaFillAmount)) { _manaFillAmount = 0; }

        _barFill_mana.fillAmount = _manaFillAmount;
    }

    void Handle_ExperienceBar(ref GameManager _gm, ref StatStruct _pStatStruct)
    {
        // Below the level cap, the counter shows raw experience plus its share of the level
        // requirement, e.g. 250 of 1000 shows "250 (25.00%)". At the cap the bar is forced full
        // and the smoothed value is left as it was.
        if (_pStats._currentLevel < _gm._statLogics._maxMainLevel)
        {
            float _decimal = ((float)_pStats._currentExp / (float)_pStatStruct._experience) * 100; // manually porting percentages
            _text_experienceCounter.text = $"{_pStats._currentExp} ({_decimal.ToString("F2")}%)"; // do not change

            _expFillAmount += (((float)_pStats._currentExp / (float)_pStatStruct._experience) - _expFillAmount) * .200f;

            if (float.IsNaN(_expFillAmount)) { _expFillAmount = 0; }

            _barFill_experience.fillAmount = _expFillAmount;

        }
        else
        {
            _text_experienceCounter.text = "MAX";
            _barFill_experience.fillAmount = 1;
        }
    }

    /// <summary>
    /// Called on the InvokeRepeating timer; it moves the shown amount one unit toward the inventory
    /// balance in either direction, so a gain counts up and a spend counts down, and once they
    /// match it only rewrites the text.
    /// </summary>
    void CurrencyTally()
    {
        if (!Player._mainPlayer)
            return;

        PlayerInventory _pInventory = _mainPlayer.GetComponent<PlayerInventory>();

        if (_currencyTally < _pInventory._currentCurrency) { _currencyTally += 1; }

        // If tally ever exceeds currency balance move down
        if (_currencyTally > _pInventory._currentCurrency) { _currencyTally -= 1; }

        _text_currencyCounter.text = $"{_currencyTally}";
    }
    // Context prompt request
    public void ContextPrompt(bool _isOpen, string _promptString)
    {
        // The text and interact key label are refreshed on every call, including calls that close
        // the prompt, so the key shown follows the current input profile.
        _contextPromptText.text = _promptString;
        _contextPromptElement.isEnabled = _isOpen;

        _interactKeyText.text = InputControlManager.current.inputProfile.interactInput;
    }

    public void ZoneTitlePrompt(string _instanceName, ZoneType _zoneType)
    {
        // Restarts the 4.5 s hold even if a title is already showing; the fade itself runs in
        // Handle_InGameUI.
        _zoneNameBuffer = 4.5f;

        _text_zoneNameTitle.text = _instanceName;
        _text_zoneNameSubtitle.text = $"{_zoneType} Zone";

        // Zone types other than these four keep the subtitle's previous color.
        switch (_zoneType)
        {
            case ZoneType.Safe: _text_zoneNameSubtitle.color = Color.green; break;
            case ZoneType.Field: _text_zoneNameSubtitle.color = Color.yellow; break;
            case ZoneType.Dungeon: _text_zoneNameSubtitle.color = Color.magenta; break;
            case ZoneType.Arena: _text_zoneNameSubtitle.color = Color.red; break;
        }
    }
    public void DisablePortalCaption() => _portalCaptionGroup.alpha = 0;

    public void PortalCaptionPrompt(string _caption)
    {
        // Blank or whitespace captions are ignored and leave any caption already shown; alpha goes
        // back to 0 only through DisablePortalCaption, OnDisable or a hidden HUD in Update.
        if (string.IsNullOrWhiteSpace(_caption))
            return;

        _portalCaptionText.text = _caption;
        _portalCaptionGroup.alpha = 1f;
    }
}
