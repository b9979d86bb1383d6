using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;

/// <summary>
/// Single instance: any later copy destroys its own GameObject in Awake before setting a data path.
/// </summary>
public class ProfileDataManager : MonoBehaviour
{
    public static ProfileDataManager _current;
    [SerializeField] private CharacterSelectManager _charSelectManager = null;

    [Header("Data Pathing / Selection")]
    [SerializeField] private string _dataPath = string.Empty;
    [SerializeField] private bool _usePersistantDataPath = false; 
    private int _selectedFileIndex = 0;
    public int _SelectedFileIndex
    {
        get
        { 
            return _selectedFileIndex; 
        }
        // Clamps the index into 0 to Length − 1. With 15 slots, 20 becomes 14 and −3 becomes 0.
        set
        {
            if(value < 0)
            {
                value = 0;
            }

            if (value > _characterFiles.Length - 1)
            {
                value = _characterFiles.Length - 1;
            }

            _selectedFileIndex = value;
        }
    }

    [Header("Hosting Settings File")]
    public ServerHostSettings_Profile _hostSettingsProfile;

    [Header("Saved Character Files")]
    [SerializeField] private CharacterFile[] _characterFiles = new CharacterFile[15];

    [Header("Set Character File")]
    public CharacterFile _characterFile;

    #region MonoBehaviour
    private void Awake()
    {
        if(_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        if (_usePersistantDataPath)
        {
            _dataPath = Application.persistentDataPath;
        }
        else
        {
            _dataPath = Application.dataPath + "/profileCollections/";
        }
    }

    private void Start()
    {
        Cache_CharacterFiles();
    }

    /// <summary>
    /// Loads every slot, then hands the whole array to the select screen. Delete calls this again
    /// to refresh.
    /// </summary>
    void Cache_CharacterFiles()
    {
        for(int i = 0;i < _characterFiles.Length; i++)
        {
            Load_ProfileData(i);
        }

        _charSelectManager.Initalize_CharacterFiles(_characterFiles);
    }

    public void Set_FileIndex(int _i)
    {
        // The setter clamps the index first, so the array lookup below stays in range.
        _SelectedFileIndex = _i;

        _characterFile = _characterFiles[_selectedFileIndex];


        MainMenuManager._current.GetComponent<CharacterSelectManager>().Apply_CharacterSelectDisplay();
    }
    #endregion

    #region Character Profiles
    [ContextMenu("Save Character Profile")]
    public void Save_ProfileData()
    {
        if (!Directory.Exists(_dataPath))
        {
            Directory.CreateDirectory(_dataPath);
        }

        IFormatter _formatter;
        Stream _stream;

        if (Player._mainPlayer)
        {
            PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
            PlayerInventory _pInventory = Player._mainPlayer.GetComponent<PlayerInventory>();
            PlayerCombat _pCombat = Player._mainPlayer.GetComponent<PlayerCombat>();
            PlayerCasting _pCasting = Player._mainPlayer.GetComponent<PlayerCasting>();

            _characterFile._nickName = Player._mainPlayer._nickname;
            _pStats.Apply_ToStatProfile();
            _pCasting.Apply_ToSkillProfile();
            _characterFile._currency = _pInventory._currentCurrency;

            _characterFile._inventoryProfile = _pInventory._heldItems.ToArray();
            _characterFile._skillsProfile = _pCasting._playerCastProfile;
            _characterFile._isAltWeaponEquipped = _pCombat._isUsingAltWeapon;

            // Apply Quick Items
            for (int i = 0; i < _characterFile._quickItemSlotProfile.Length; i++)
            {
                _characterFile._quickItemSlotProfile[i] =
                    QuickItemActionBarGUI._current._quickItemSlots[i]._setItemName;
            }

        }
        else if (MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation)
            return;

        _characterFile._isEmptySlot = false;

        _formatter = new BinaryFormatter();
        // FileMode.Create overwrites any earlier file in this slot.
        _stream = new FileStream(_dataPath + string.Format("/characterProfile_{0}", _selectedFileIndex), FileMode.Create, FileAccess.Write);
        _formatter.Serialize(_stream, _characterFile);
        _stream.Close();
    }

    [ContextMenu("Load Character Profile")]
    public void Load_ProfileData(int _index)
    {
        // A missing file only sets the empty flag; the slot's other fields are kept as they were.
        if (!File.Exists(_dataPath + string.Format("/characterProfile_{0}", _index)))
        {
            _characterFiles[_index]._isEmptySlot = true;
            return;
        }

        IFormatter _formatter = new BinaryFormatter { Binder = new ProfileDataBinder() };
        Stream _stream = new FileStream(_dataPath + string.Format("/characterProfile_{0}", _index), FileMode.Open, FileAccess.Read);

        // Only SerializationException is caught. Other errors, such as a failed cast, still
        // propagate, and finally closes the stream either way.
        try
        {
            _characterFiles[_index] = (CharacterFile)_formatter.Deserialize(_stream);
        }
        catch (SerializationException)
        {
            // A corrupt or refused file leaves its slot empty, as a missing one does.
            _characterFiles[_index]._isEmptySlot = true;
        }
        finally
        {
            _stream.Close();
        }
    }

    [ContextMenu("Delete Character Profile")]
    public void Delete_ProfileData()
    {
        if (!File.Exists(_dataPath + string.Format("/characterProfile_{0}", _selectedFileIndex)))
        {
            return;
        }

        File.Delete(_dataPath + string.Format("/characterProfile_{0}", _selectedFileIndex));

        _characterFiles[_selectedFileIndex]._nickName = string.Empty;
        _characterFiles[_selectedFileIndex]._currency = 0;

        // object initalization
        PlayerStats_Profile _profileStat = new PlayerStats_Profile();
        // Zero-length arrays rather than null, so code that iterates them sees nothing and does
        // not throw.
        _profileStat._attributes = new AttributeStruct[0];

        PlayerCasting_SkillsProfile _profileSkills = new PlayerCasting_SkillsProfile();
        _profileSkills._skillStructs = new SkillStruct[0];

        PlayerAppearance_Profile _appearanceProfile = new PlayerAppearance_Profile
        {
            _setSkinColorProfile = new ColorAdjustShader_Profile(),

            _setRaceTag = string.Empty,
            _headWidth = 0f,
            _displayBoobs = false,
            _muzzleWeight = 0f,
            _setTexture = 0,
            _voicePitch = 1f,
            _heightWeight = 0f,
            _torsoWeight = 0f,
            _boobWeight = 0f,
            _armWeight = 0f,
            _bellyWeight = 0f,
            _bottomWeight = 0f,

            _setHairStyle = 0,
            _setEar = 0,
            _setEye = 0,
            _setMouth = 0,
            _setTail = 0,
            _setMisc = 0,
        };

        _characterFiles[_selectedFileIndex]._statsProfile = _profileStat;
        _characterFiles[_selectedFileIndex]._appearanceProfile = _appearanceProfile;
        _characterFiles[_selectedFileIndex]._skillsProfile = _profileSkills;
        _characterFiles[_selectedFileIndex]._inventoryProfile = new ItemData[0];

        Cache_CharacterFiles();

        _charSelectManager.Clear_SelectEntries();
        _charSelectManager.Initalize_CharacterFiles(_characterFiles);
    }

    [ContextMenu("Save Host Settings Profile")]
    public void Save_HostSettingsData(ServerHostSettings_Profile _newProfile)
    {
        if (!Directory.Exists(_dataPath))
            Directory.CreateDirectory(_dataPath);

        // Saved as indented JSON, then read straight back so the same validation and network setup
        // run as on a normal load.
        string _convert = JsonUtility.ToJson(_newProfile, true);
        File.WriteAllText(_dataPath + "/hostSettings.json", _convert);
        Load_HostSettingsData();
    }

    [ContextMenu("Load Host Settings Profile")]
    public void Load_HostSettingsData()
    {
        if (!File.Exists(_dataPath + "/hostSettings.json"))
            return;

        string _convert = File.ReadAllText(_dataPath + "/hostSettings.json");
        _hostSettingsProfile = JsonUtility.FromJson<ServerHostSettings_Profile>(_convert);

        // An empty server name, or one containing angle brackets, is replaced by the default name.
        if(string.IsNullOrEmpty(_hostSettingsProfile._serverName) ||
            _hostSettingsProfile._serverName.Contains('<') || 
            _hostSettingsProfile._serverName.Contains('>'))
        {
            _hostSettingsProfile._serverName = "Atlyss Server";
        }

        // Values outside 2 to 99 fall back to 1. For example, 0 and 150 both become 1, while 8 is
        // kept.
        if(_hostSettingsProfile._maxAllowedConnections <= 1 || 
            _hostSettingsProfile._maxAllowedConnections > 99)
        {
            _hostSettingsProfile._maxAllowedConnections = 1;
        }

        MainMenuManager._current.Load_HostSettings();

        AtlyssNetworkManager._current._serverName = _hostSettingsProfile._serverName;
        AtlyssNetworkManager._current._serverPassword = _hostSettingsProfile._serverPassword;
        AtlyssNetworkManager._current.maxConnections = _hostSettingsProfile._maxAllowedConnections;
        AtlyssNetworkManager._current._serverMotd1 = _hostSettingsProfile._motd_1;
        AtlyssNetworkManager._current._serverMotd2 = _hostSettingsProfile._motd_2;
        AtlyssNetworkManager._current._serverMotd3 = _hostSettingsProfile._motd_3;
    }
    #endregion
}
