/*
 * On the server, moves a player between map scenes: it loads a map additively when needed, places
 * the player at a tagged spawn point, and unloads maps it loaded once they are empty.
 * Init_SendPeer_ToScene marks the player as loading. After an asynchronous load it calls itself
 * again, and it ends with a coroutine that returns the player to In_Game half a second later. Only
 * scene paths recorded in _instancedScenes are ever unloaded.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapInstancingManager : MonoBehaviour
{
    [Header("Starting Map")]
    public string _startingMapScene = string.Empty;
    public string _startingSpawnTag = string.Empty;

    // Paths of the map scenes this manager loaded (only these are ever unloaded).
    private List<string> _instancedScenes = new List<string>();

    public void Init_SendPeer_ToScene(NetworkConnectionToClient _conn, string _scenePath, string _subScene, string _spawnTag)
    {
        GameObject _playerObj = _conn.identity.gameObject;
        Player _player = _playerObj.GetComponent<Player>();
        Scene _oldScene = _playerObj.scene;

        _player.Network_currentGameCondition = GameCondition.Loading_Game;

        // An empty sub-scene tethers the peer inside the scene it is in.
        Scene _targetScene = string.IsNullOrEmpty(_subScene) ? _oldScene : SceneManager.GetSceneByName(_subScene);
        if (!string.IsNullOrEmpty(_subScene) && !_targetScene.isLoaded)
        {
            // An additive load completes on a later frame: the peer is sent on once the scene is loaded.
            SceneManager.LoadSceneAsync(_subScene, LoadSceneMode.Additive).completed += _load =>
            {
                // The path is recorded so that the scene can be unloaded later.
                // NetworkServer.SpawnObjects spawns scene network objects not yet spawned,
                // including the new scene's, before the retry finds the scene loaded.
                _instancedScenes.Add(SceneManager.GetSceneByName(_subScene).path);
                NetworkServer.SpawnObjects();
                Init_SendPeer_ToScene(_conn, _scenePath, _subScene, _spawnTag);
            };
            return;
        }

        if (_playerObj.scene != _targetScene)
            SceneManager.MoveGameObjectToScene(_playerObj, _targetScene);

        MapInstance _mapInstance = null;
        Transform _spawnPoint = null;
        // The first MapInstance found is used, and the spawn point is the first transform,
        // inactive ones included, whose tag equals _spawnTag.
        foreach (GameObject _root in _targetScene.GetRootGameObjects())
        {
            if (!_mapInstance) _mapInstance = _root.GetComponentInChildren<MapInstance>();
            if (_spawnPoint) continue;
            foreach (Transform _t in _root.GetComponentsInChildren<Transform>(true))
            {
                if (_t.gameObject.tag == _spawnTag) { _spawnPoint = _t; break; }
            }
        }

        if (_spawnPoint)
        {
            CharacterController _controller = _playerObj.GetComponent<CharacterController>();
            // The CharacterController is switched off during the teleport, because an enabled
            // controller can undo a direct position change.
            if (_controller) _controller.enabled = false;
            _playerObj.transform.SetPositionAndRotation(_spawnPoint.position, _spawnPoint.rotation);
            if (_controller) _controller.enabled = true;
        }

        if (_mapInstance) _player.Network_playerZoneType = _mapInstance._zoneType;

        // The moving player is left out of the emptiness check for the scene it left.
        if (_oldScene != _targetScene) Server_UnloadIfEmpty(_oldScene, _playerObj);

        StartCoroutine(Server_FinishSendPeer(_player, _mapInstance));
    }

    IEnumerator Server_FinishSendPeer(Player _player, MapInstance _mapInstance)
    {
        // Half a second after arrival, a player that still exists is set back to In_Game and is
        // told its zone instance.
        yield return new WaitForSeconds(0.5f);
        if (!_player) yield break;

        _player.Network_currentGameCondition = GameCondition.In_Game;

        if (_mapInstance) _player.Target_SetZoneInstance(_mapInstance.gameObject.scene.path);
    }

    // Unloads a map scene this manager loaded once no player is left in it.
    public void Server_UnloadIfEmpty(Scene _scene, GameObject _leavingPlayer)
    {
        if (!_instancedScenes.Contains(_scene.path)) return;

        foreach (Player _player in FindObjectsOfType<Player>())
        {
            // Any other player still in the scene keeps the scene loaded.
            if (_player.gameObject != _leavingPlayer && _player.gameObject.scene == _scene) return;
        }

        _instancedScenes.Remove(_scene.path);
        SceneManager.UnloadSceneAsync(_scene);
    }

    public void Server_UnloadAllInstances()
    {
        foreach (string _scenePath in _instancedScenes)
        {
            SceneManager.UnloadSceneAsync(SceneManager.GetSceneByPath(_scenePath));
        }
        _instancedScenes.Clear();
    }
}
