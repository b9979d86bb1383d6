/*
 * Runs the character select screen. Each frame it fades the menu music while a character file is
 * being sent. It also turns the display camera while the right mouse button is held, sets every
 * button from the selected profile slot and the delete prompt, and shows the header for the chosen
 * network mode. Apply_CharacterSelectDisplay copies the selected character's appearance and
 * equipped gear onto the matching race model owned by the CharacterCreationManager on the same
 * object. Select_CharacterFile starts a host or opens the join prompt, and Send_CharacterFile then
 * runs a timed coroutine that switches the menu to in-game and sends the file. The
 * _isSendingCharacterFile flag is shared by Update, the button logic and the send path.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterSelectManager : MonoBehaviour
{
    /// <summary>
    /// Sibling component on the same GameObject, fetched in Awake and read every frame for the menu
    /// condition and the network mode.
    /// </summary>
    private MainMenuManager _mainMenuManager;

    /// <summary>
    /// Turned about its Y axis by mouse drag and put back to _defaultCameraRotation by
    /// Reset_CameraRotation; the load effect turns the Camera found below it.
    /// </summary>
    [SerializeField] private Transform _baseCamTransform = null;         // Parent
    /// <summary>
    /// Reset_CameraRotation moves it back to _defaultCameraPosition.
    /// </summary>
    public Transform _mainCamTransform = null;                           // Child

    [SerializeField] private Vector3 _defaultCameraRotation = Vector3.zero;
    public Vector3 _defaultCameraPosition = Vector3.zero;
    /// <summary>
    /// Degrees of yaw per unit of horizontal input per frame while the right mouse button is held.
    /// It is not scaled by deltaTime, so the turn rate follows the frame rate: an input of 0.4
    /// gives 0.4 × 12.25 = 4.9 degrees that frame.
    /// </summary>
    [SerializeField] private float _cameraSensitivity = 12.25f;

    /// <summary>
    /// Set when a send begins and not cleared in this class; while it is true the child camera
    /// eases toward a fixed rotation every frame.
    /// </summary>
    bool _loadCameraEffect = false;

    [Header("Character Select Manager")]
    [SerializeField] private GameObject _characterSelectPrefab = null;
    [SerializeField] private Transform _characterSelectListContent = null;

    [Header("UI")]
    [SerializeField] private GameObject _characterSelectCanvasObject = null;
    [SerializeField] private Button _characterCreateButton;
    [SerializeField] private Button _characterDeleteButton;
    [SerializeField] private Button _enterGameButton = null;
    [SerializeField] private Button _returnButton = null;
    [SerializeField] private Text _gameModeTypeHeader = null;

    [Header("Character Delete Prompt")]
    [SerializeField] private InputField _characterDeleteConfirmInput = null;
    [SerializeField] private Button _characterDeleteConfirmButton;

    /// <summary>
    /// True while the delete confirmation prompt is open; every other button stays locked until the
    /// typed name matches.
    /// </summary>
    bool _deleteCharacterPrompt = false;

    [Header("Audio")]
    [SerializeField] private AudioSource _musicAsrc = null;

    /// <summary>
    /// Filled by Create_CharacterDataEntry. Initalize_CharacterFiles only appends, so
    /// Clear_SelectEntries must run before a rebuild or the entries pile up.
    /// </summary>
    private List<CharacterSelectListDataEntry> _characterSelectEntries = new List<CharacterSelectListDataEntry>();

    private void Awake() => _mainMenuManager = GetComponent<MainMenuManager>();

    private void Update()
    {
        if(_isSendingCharacterFile)
        {
            // Eases toward silence by 3.5 × deltaTime of the remaining volume each frame. At 60
            // fps a volume of 1.0 drops to about 0.94 in one frame, and it never reaches exactly
            // 0.
            _musicAsrc.volume = Mathf.Lerp(_musicAsrc.volume, 0, 3.5f * Time.deltaTime);
        }
       
         


        Handle_CameraControl();
        Handle_CharacterSelectControl();
        Handle_HeaderText();
    }

    /// <summary>
    /// Runs every frame, but only on the select screen and only while no file is sending. Button
    /// states are worked out again each frame from the prompt flag and the selected slot, not
    /// toggled on events.
    /// </summary>
    void Handle_CharacterSelectControl()
    {
        if(_mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect) return;
        if (_isSendingCharacterFile) return;

        if(_deleteCharacterPrompt)
        {
            _characterCreateButton.interactable = false;
            _characterDeleteButton.interactable = false;
            _enterGameButton.interactable = false;
            _returnButton.interactable = false;

            for (int i = 0; i < _characterSelectEntries.Count; i++)
            {
                // The check means interactable is written only when it actually changes.
                if (_characterSelectEntries[i]._characterFileSelectButton.interactable)
                    _characterSelectEntries[i]._characterFileSelectButton.interactable = false;
            }

            // Deleting is allowed only once the typed text equals the selected character's
            // nickname exactly, case included.
            _characterDeleteConfirmButton.interactable = _characterDeleteConfirmInput.text == ProfileDataManager._current._characterFile._nickName;
        }
        else
        {
            _returnButton.interactable = true;

            for(int i = 0; i < _characterSelectEntries.Count; i++)
            {
                if (!_characterSelectEntries[i]._characterFileSelectButton.interactable)
                    _characterSelectEntries[i]._characterFileSelectButton.interactable = true;
            }
            // Because this runs every frame while the prompt is closed, a reopened prompt always
            // starts empty.
            _characterDeleteConfirmInput.text = string.Empty;
            // An empty slot can only be created into, and a filled slot can only be deleted or
            // played.
            _characterCreateButton.interactable = ProfileDataManager._current._characterFile._isEmptySlot;
            _characterDeleteButton.interactable = !ProfileDataManager._current._characterFile._isEmptySlot;
            _enterGameButton.interactable = !ProfileDataManager._current._characterFile._isEmptySlot;
            
        }
    }

    /// <summary>
    /// The switch has no default, so any other network mode leaves the header text as it was.
    /// </summary>
    void Handle_HeaderText()
    {
        switch(_mainMenuManager._networkInitCondition)
        {
            case NetworkInitCondition.Singleplayer:
                _gameModeTypeHeader.text = "Singleplayer";
                break;

            case NetworkInitCondition.Host_Multiplayer:
                _gameModeTypeHeader.text = "Host Game";
                break;

            case NetworkInitCondition.Join_Multiplayer:
                _gameModeTypeHeader.text = "Join Game";
                break;
        }
    }

    /// <summary>
    /// MainMenuManager calls this on entering character select, which undoes any rotation from
    /// dragging.
    /// </summary>
    public void Reset_CameraRotation()
    {
        _baseCamTransform.eulerAngles = _defaultCameraRotation;
        _mainCamTransform.localPosition = _defaultCameraPosition;
    }

    /// <summary>
    /// Active only on the select and creation screens; other conditions return before the input is
    /// read or the cursor is touched.
    /// </summary>
    void Handle_CameraControl()
    {
        if(_mainMenuManager._mainMenuCondition == MainMenuCondition.In_Game)
            return;
            
        if(_mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect && MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation) 
            return;
        
        float _horizontalInput = InputControlManager.current.altHoriz_input;

        if(_loadCameraEffect)
        {
            // Eases the first Camera below the base transform toward a fixed local rotation,
            // covering 3.65 × deltaTime of the remaining angle each frame.
            _baseCamTransform.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Lerp(_baseCamTransform.GetComponentInChildren<Camera>().transform.localRotation, Quaternion.Euler(new Vector3(-80.12f, 180.00f, 0.00f)), 3.65f * Time.deltaTime);
        }

        // Main Camera
        if(EventSystem.current.currentSelectedGameObject != null) return;

        // The return above means a focused UI element, such as an input field, stops rotation and
        // leaves the cursor state as it is. Holding the right mouse button hides and locks the
        // cursor while turning, and releasing it shows the cursor again.
        if(Input.GetKey(KeyCode.Mouse1))
        {
            _baseCamTransform.Rotate(new Vector3(0, _horizontalInput * _cameraSensitivity, 0));          
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        
    }

    /// <summary>
    /// Hides every race display model, then shows and refreshes only the one whose race name
    /// matches the character's race tag, so no model shows if none matches. The same index i is
    /// used for _scriptablePlayerRaces and _raceDisplayModels, so the two arrays must line up race
    /// by race.
    /// </summary>
    public void Apply_CharacterSelectDisplay()
    {
        if(_mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect) return;
        var _setProfileData         = ProfileDataManager._current;
        var _setPlayerAppearance    = _setProfileData._characterFile._appearanceProfile;
        var _setCharacterCreator    = GetComponent<CharacterCreationManager>();

        // Disable all the models
        for (int i = 0; i < _setCharacterCreator._raceDisplayModels.Length; i++)
            _setCharacterCreator._raceDisplayModels[i].gameObject.SetActive(false);
        
        // Load Appearance
        for(int i = 0; i < _setCharacterCreator._scriptablePlayerRaces.Length; i++)
        {
            if(_setProfileData._characterFile._appearanceProfile._setRaceTag == _setCharacterCreator._scriptablePlayerRaces[i]._raceName)
            {
                // Set Main Character Race Model
                _setCharacterCreator._raceDisplayModels[i].gameObject.SetActive(true);
                Refresh_CharacterCreationModel(_setCharacterCreator._raceDisplayModels[i], _setCharacterCreator._raceDisplayModels[i].GetComponent<RaceModelEquipDisplay>());
            }
        }
    }

    /// <summary>
    /// Copies the selected profile's appearance onto the given model and its equipment display,
    /// removes the shown gear, adds the equipped items again and rebuilds the display. Both
    /// arguments are expected to belong to the same model object.
    /// </summary>
    private void Refresh_CharacterCreationModel(PlayerRaceModel           _setRaceModel, 
                                                RaceModelEquipDisplay     _setRaceModelED)
    {
        var _setProfileData         = ProfileDataManager._current;
        var _setPlayerAppearance    = _setProfileData._characterFile._appearanceProfile;
        var _setCharacterCreator    = GetComponent<CharacterCreationManager>();

        _setRaceModel._isCharacterCreationDisplay         = false;
        // Body width and height scale the armature on X and Y, and head width scales only the head
        // bone's X; Z stays at 1 for both.
        _setRaceModel._armatureTransform.localScale       = new Vector3(_setPlayerAppearance._widthWeight, _setPlayerAppearance._heightWeight, 1f);
        _setRaceModel._headBoneTransform.localScale       = new Vector3(_setPlayerAppearance._headWidth, 1f, 1f);

        _setRaceModel._displayBoobs                       = _setPlayerAppearance._displayBoobs;

        _setRaceModel._muzzleWeight                       = _setPlayerAppearance._muzzleWeight;
        _setRaceModel._bellyWeight                        = _setPlayerAppearance._bellyWeight;
        _setRaceModel._bottomWeight                       = _setPlayerAppearance._bottomWeight;
        _setRaceModel._torsoWeight                        = _setPlayerAppearance._torsoWeight;
        _setRaceModel._boobWeight                         = _setPlayerAppearance._boobWeight;
        _setRaceModel._armWeight                          = _setPlayerAppearance._armWeight;

        // With the limit toggle on, belly is capped at 35 and boob and bottom at 40, on the model
        // only; the profile keeps its values. A saved belly weight of 50 displays as 35, and 30 is
        // left as it is.
        if (SettingsManager._current._limitProportionsToggle.isOn)
        {
            if (_setRaceModel._bellyWeight > 35)
                _setRaceModel._bellyWeight = 35;

            if (_setRaceModel._boobWeight > 40)
                _setRaceModel._boobWeight = 40;

            if (_setRaceModel._bottomWeight > 40)
                _setRaceModel._bottomWeight = 40;
        }

        _setRaceModel._SetTextureIndex                    = _setPlayerAppearance._setTexture;

        // Skin color goes field by field into the model's existing profile, while the hair and
        // misc color profiles below are assigned directly.
        _setRaceModel._setSkinColorProfile._hue           = _setPlayerAppearance._setSkinColorProfile._hue;
        _setRaceModel._setSkinColorProfile._brightness    = _setPlayerAppearance._setSkinColorProfile._brightness;
        _setRaceModel._setSkinColorProfile._contrast      = _setPlayerAppearance._setSkinColorProfile._contrast;
        _setRaceModel._setSkinColorProfile._saturation    = _setPlayerAppearance._setSkinColorProfile._saturation;

        _setRaceModel._setHairColorProfile                = _setPlayerAppearance._hairColorProfile;
        _setRaceModel._setMiscColorProfile                = _setPlayerAppearance._miscColorProfile;

        _setRaceModel._hairHueIsBodyHue                   = _setPlayerAppearance._hairIsBodyColor;

        _setRaceModelED._helmDyeIndex                     = _setPlayerAppearance._helmDyeIndex;
        _setRaceModelED._chestDyeIndex                    = _setPlayerAppearance._chestDyeIndex;
        _setRaceModelED._legsDyeIndex                     = _setPlayerAppearance._legsDyeIndex;
        _setRaceModelED._capeDyeIndex                     = _setPlayerAppearance._capeDyeIndex; 

        _setRaceModel._SetEarIndex                        = _setPlayerAppearance._setEar;
        _setRaceModel._SetMiscIndex                       = _setPlayerAppearance._setMisc;
        _setRaceModel._SetTailIndex                       = _setPlayerAppearance._setTail;
        _setRaceModel._SetHairIndex                       = _setPlayerAppearance._setHairStyle;
        _setRaceModel._SetEyeIndex                        = _setPlayerAppearance._setEye;
        _setRaceModel._SetMouthIndex                      = _setPlayerAppearance._setMouth;

        // The expression is reset and the helm, chest, leggings and weapon displays are cleared
        // before gear is applied again, so a previously shown character's gear does not linger.
        _setRaceModel.Reset_Expression();

        _setRaceModelED.Remove_HelmDisplay();
        _setRaceModelED.Remove_ChestPieceDisplay();
        _setRaceModelED.Remove_LeggingsDisplay();
        _setRaceModelED.Remove_WeaponDisplay();

        // Apply  Worn / Equipped Items
        for(int i = 0; i < _setProfileData._characterFile._inventoryProfile.Length; i++)
        {
            // Only equipped entries are looked up by item name, and names GameManager cannot
            // resolve are skipped.
            if(_setProfileData._characterFile._inventoryProfile[i]._isEquipped)
            {
                ScriptableItem _locateItem = GameManager._current.LocateItem(_setProfileData._characterFile._inventoryProfile[i]._itemName);

                if(_locateItem != null)
                {
                    // Locate Armor
                    if(_locateItem._isArmor)
                    {
                        // The cast relies on the item's _isArmor flag being set only on
                        // ScriptableArmor items.
                        ScriptableArmor _armorItem = (ScriptableArmor)_locateItem;
                        _setRaceModelED.Apply_ArmorDisplay(_armorItem);
                    }

                    // Locate Weapon
                    if(_locateItem.GetType() == typeof(ScriptableWeapon))
                    {
                        // Alt Weapon
                        if(_setProfileData._characterFile._inventoryProfile[i]._isAltWeapon && _setProfileData._characterFile._isAltWeaponEquipped)
                        {
                            // Reached for an alt weapon only while the character's alt weapon is
                            // equipped. The exact GetType test above means subclasses of
                            // ScriptableWeapon are never displayed.
                            ScriptableWeapon _weaponItem = (ScriptableWeapon)_locateItem;
                            _setRaceModelED.Apply_WeaponDisplay(_weaponItem);
                        } 
                        
                        // Main Weapon
                        if(!_setProfileData._characterFile._inventoryProfile[i]._isAltWeapon && !_setProfileData._characterFile._isAltWeaponEquipped)
                        {
                            // Main weapons show only when the alt weapon is not equipped, so at
                            // most one of the two branches runs for any item.
                            ScriptableWeapon _weaponItem = (ScriptableWeapon)_locateItem;
                            _setRaceModelED.Apply_WeaponDisplay(_weaponItem);
                        }  
                    }
                }
            }
        }


        // Runs after all indices, colors and gear are set, so the display reflects the whole
        // profile.
        _setRaceModel.Apply_CharacterDisplay();

        // Refresh Creation Effect
        _setCharacterCreator._characterRefreshEffect.Play();
        // Stopping before Play restarts the sound from the beginning when refreshes come quickly
        // one after another.
        _setCharacterCreator._characterRefreshSound.Stop();
        _setCharacterCreator._characterRefreshSound.Play();
    }

    /// <summary>
    /// Opening the prompt focuses the name field. Closing it only clears the flag; the next Update
    /// unlocks the buttons and empties the field.
    /// </summary>
    public void Init_DeleteCharacterPrompt(bool isTrue)
    {
        if(isTrue)
        {
            _characterDeleteConfirmInput.ActivateInputField();
        }

        _deleteCharacterPrompt = isTrue;
    }

    /// <summary>
    /// Deletes the selected profile, closes the prompt and redraws the model. The redraw does
    /// nothing unless the select screen is active.
    /// </summary>
    public void Init_DeleteCharacter()
    {
        var _profileManager = ProfileDataManager._current;
        _profileManager.Delete_ProfileData();
        _deleteCharacterPrompt = false;

        Apply_CharacterSelectDisplay();
    }

    /// <summary>
    /// Entry IDs are array indices, so entry i stands for _characterFiles[i]. An empty array adds
    /// nothing.
    /// </summary>
    public void Initalize_CharacterFiles(CharacterFile[] _characterFiles)
    {
        if(_characterFiles.Length == 0) return;

        for (int i = 0; i < _characterFiles.Length; i++)
        {
            CharacterSelectListDataEntry _newEntry = Create_CharacterDataEntry(_characterFiles[i]);
            _newEntry._dataID = i;
        }
    }

    CharacterSelectListDataEntry Create_CharacterDataEntry(CharacterFile _characterFile)
    {
        GameObject _newEntryObject = Instantiate(_characterSelectPrefab);
        // SetParent keeps the world transform by default, so position and scale are set again
        // after reparenting.
        _newEntryObject.transform.SetParent(_characterSelectListContent);
        _newEntryObject.transform.position = Vector3.zero;
        _newEntryObject.transform.localScale = Vector3.one;

        CharacterSelectListDataEntry _returnElement = _newEntryObject.GetComponent<CharacterSelectListDataEntry>();
        _returnElement._characterFileData = _characterFile;
        _characterSelectEntries.Add(_returnElement);

        return _returnElement;
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, but the list is emptied at once so
    /// nothing here touches the dying entries again.
    /// </summary>
    public void Clear_SelectEntries()
    {
        for (int i = 0; i < _characterSelectEntries.Count; i++)
            Destroy(_characterSelectEntries[i].gameObject);
        _characterSelectEntries.Clear();
    }

    /// <summary>
    /// Ignored while a client is active, so a second click cannot start another host.
    /// Send_CharacterFile returns early unless the client is active, so it is invoked 0.15 seconds
    /// after the host starts. Join mode only opens the join prompt, and Connect_ToServer sends the
    /// file later.
    /// </summary>
    public void Select_CharacterFile()
    {
        if (NetworkClient.active) return;

        StartCoroutine(Refresh_EnterGameButton());

        switch (_mainMenuManager._networkInitCondition)
        {
            case NetworkInitCondition.Singleplayer:
                _mainMenuManager.Init_SingleplayerHost();
                Invoke(nameof(Send_CharacterFile), 0.15f);
                break;

            case NetworkInitCondition.Host_Multiplayer:
                _mainMenuManager.Init_MultiplayerHost();
                Invoke(nameof(Send_CharacterFile), 0.15f);
                break;

            case NetworkInitCondition.Join_Multiplayer:
                _mainMenuManager._joinServerElement.isEnabled = true;
                break;
        }

        // The select canvas is hidden in every mode, join included.
        _characterSelectCanvasObject.SetActive(false);
    }

    /// <summary>
    /// Locks enter and return for 0.95 seconds. If the select screen is still active and nothing is
    /// sending, Handle_CharacterSelectControl re-enables return on the next frame, and re-enables
    /// enter too for a filled slot.
    /// </summary>
    IEnumerator Refresh_EnterGameButton()
    {
        _enterGameButton.interactable = false;
        _returnButton.interactable = false;
        yield return new WaitForSeconds(0.95f);
        _enterGameButton.interactable = true;
        _returnButton.interactable = true;
    }

    /// <summary>
    /// Set by Send_CharacterFile and cleared when the send coroutine ends or finds no connection.
    /// While it is set, the music fades and the select button logic is frozen.
    /// </summary>
    bool _isSendingCharacterFile = false;

    public void Send_CharacterFile()
    {
        // Needs an active client, and a call made while a send is already running is dropped.
        if (!NetworkClient.active || _isSendingCharacterFile) return;

        _isSendingCharacterFile = true;
        StartCoroutine(Process_SendCharacterFile());
    }

    /// <summary>
    /// The whole run takes about 2.45 seconds: 1.60 s of camera effect, the switch to in-game and
    /// the file send, then 0.85 s before the flag clears. Until then, further sends are refused.
    /// </summary>
    IEnumerator Process_SendCharacterFile()
    {
        // If disconnected, do nothing.
        if (!NetworkClient.isConnected) { _isSendingCharacterFile = false; yield break; }
        _loadCameraEffect = true;
        
        yield return new WaitForSeconds(1.60f);
        // The menu switches to in-game before the file is sent.
        _mainMenuManager.Set_MenuCondition((byte)MainMenuCondition.In_Game);

        // Send Character File
        AtlyssNetworkManager._current._profileDataSender.Client_SendCharacterFileData();
        yield return new WaitForSeconds(0.85f);
        _isSendingCharacterFile = false;
    }

    /// <summary>
    /// Stops the host only when this process runs both the server and a connected client. The
    /// client is then disconnected in every case and the menu goes back to the main screen.
    /// </summary>
    public void Init_DisconnectClient()
    {
        // Stop Hosting Multiplayer
        if (NetworkServer.active && NetworkClient.isConnected)
            AtlyssNetworkManager._current.StopHost();

        // Stop Client Connection
        NetworkClient.Disconnect();
        _mainMenuManager.Set_MenuCondition((byte)MainMenuCondition.MainMenu);
    }
}
