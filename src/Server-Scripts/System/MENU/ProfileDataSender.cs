/*
 * Carries a character file from the client to the server and builds a player from it there. The
 * client packs ProfileDataManager's current CharacterFile and the password typed in the menu into
 * a PlayerProfileDataMessage. The server handler checks the password and spawns the player prefab
 * for the connection. It then copies the appearance, combat, stats, inventory and skills data onto
 * the player's components and sends the peer to the starting map. A refused client receives a
 * ServerMessage and is then disconnected.
 */
using Mirror;
using UnityEngine;

public class ProfileDataSender : MonoBehaviour
{
    #region Client
    /// <summary>
    /// Needs a connected client and both ProfileDataManager._current and MainMenuManager._current
    /// set. The file's empty-slot flag and quick-item slots are not put into the message.
    /// </summary>
    public void Client_SendCharacterFileData()
    {
        CharacterFile _file = ProfileDataManager._current._characterFile;
        NetworkClient.Send(new PlayerProfileDataMessage
        {
            _sentPassword = MainMenuManager._current._inputPassword,
            _nickName = _file._nickName,
            _currency = _file._currency,
            _isAltWeaponEquipped = _file._isAltWeaponEquipped,
            _appearanceProfile = _file._appearanceProfile,
            _statsProfile = _file._statsProfile,
            _skillsProfile = _file._skillsProfile,
            _inventoryProfile = _file._inventoryProfile
        });
    }
    #endregion

    #region Server
    public void Server_ReceiveCharacterFileData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _message)
    {
        AtlyssNetworkManager _manager = AtlyssNetworkManager._current;

        // The host's own connection is never asked for the password.
        if (_conn != NetworkServer.localConnection && !string.IsNullOrEmpty(_manager._serverPassword) && _message._sentPassword != _manager._serverPassword)
        {
            // Reached only when a server password is set and the sent one differs from it. A null
            // sent password counts as differing from any password that is set.
            Server_RefuseConnection(_conn, "Incorrect server password.");
            return;
        }

        // The prefab is made this connection's player before the profile is applied, so every
        // value below is written to an object that is already spawned.
        GameObject _playerObj = Instantiate(_manager.playerPrefab);
        NetworkServer.AddPlayerForConnection(_conn, _playerObj);

        Player _player = _playerObj.GetComponent<Player>();
        _player.Network_nickname = _message._nickName;

        PlayerAppearance_Profile _ap = _message._appearanceProfile;
        // Copies the profile into PlayerVisual's struct field by field. Watch the renames, for
        // example _setEye becomes _eyeID and _setTexture becomes _textureID. The three colour
        // profiles are flattened into separate hue, brightness, contrast and saturation fields.
        _playerObj.GetComponent<PlayerVisual>()._playerAppearanceStruct = new PlayerAppearanceStruct
        {
            _setRaceTag = _ap._setRaceTag,
            _eyeID = _ap._setEye,
            _mouthID = _ap._setMouth,
            _hairStyleID = _ap._setHairStyle,
            _earID = _ap._setEar,
            _tailID = _ap._setTail,
            _miscID = _ap._setMisc,
            _displayBoobs = _ap._displayBoobs,
            _voicePitch = _ap._voicePitch,

            _helmDyeIndex = _ap._helmDyeIndex,
            _chestDyeIndex = _ap._chestDyeIndex,
            _legsDyeIndex = _ap._legsDyeIndex,
            _capeDyeIndex = _ap._capeDyeIndex,

            _headWidth = _ap._headWidth,
            _muzzleWeight = _ap._muzzleWeight,
            _heightWeight = _ap._heightWeight,
            _widthWeight = _ap._widthWeight,
            _torsoWeight = _ap._torsoWeight,
            _armWeight = _ap._armWeight,
            _boobWeight = _ap._boobWeight,
            _bellyWeight = _ap._bellyWeight,
            _bottomWeight = _ap._bottomWeight,

            _textureID = _ap._setTexture,
            _bodyColorHue = _ap._setSkinColorProfile._hue,
            _bodyColorBrightness = _ap._setSkinColorProfile._brightness,
            _bodyColorContrast = _ap._setSkinColorProfile._contrast,
            _bodyColorSaturation = _ap._setSkinColorProfile._saturation,

            _hairStyleHue = _ap._hairColorProfile._hue,
            _hairStyleBrightness = _ap._hairColorProfile._brightness,
            _hairStyleContrast = _ap._hairColorProfile._contrast,
            _hairStyleSaturation = _ap._hairColorProfile._saturation,
            _hairIsBodyColor = _ap._hairIsBodyColor,

            _miscHue = _ap._miscColorProfile._hue,
            _miscBrightness = _ap._miscColorProfile._brightness,
            _miscContrast = _ap._miscColorProfile._contrast,
            _miscSaturation = _ap._miscColorProfile._saturation
        };

        _playerObj.GetComponent<PlayerCombat>()._isUsingAltWeapon = _message._isAltWeaponEquipped;
        _playerObj.GetComponent<PlayerStats>().Server_ApplyStatsProfile(_message._statsProfile);
        _playerObj.GetComponent<PlayerInventory>().Server_ApplyInventoryProfile(_message._inventoryProfile, _message._currency);
        // Skills also need the race, which is looked up from the appearance profile's race tag.
        _playerObj.GetComponent<PlayerCasting>().Server_ApplySkillsProfile(GameManager._current.LocateRace(_ap._setRaceTag), _message._skillsProfile);

        MapInstancingManager _mapManager = _manager._mapInstanceManager;
        // Moves the peer from the scene the player spawned in to the map manager's starting scene
        // and spawn tag. Only after this call is the player marked Active.
        _mapManager.Init_SendPeer_ToScene(_conn, _playerObj.scene.path, _mapManager._startingMapScene, _mapManager._startingSpawnTag);
        _player.Network_currentPlayerCondition = PlayerCondition.Active;
    }

    void Server_RefuseConnection(NetworkConnectionToClient _conn, string _reason)
    {
        // The reason is sent before Disconnect so that it can still reach the client, whose
        // registered handler writes it to HostConsole.
        _conn.Send(new ServerMessage { servMsg = _reason });
        _conn.Disconnect();
    }
    #endregion
}
