using Mirror;
using UnityEngine;

public class FieldZoneInstance : NetworkBehaviour
{
    private MapInstance _mapInstance;

    [Header("Field Zone Instance")]
    public GameSessionContainer[] _gameSessionContainers;

    [SyncVar] int _gameSessionIndex = 0;
    /// <summary>
    /// Clamped to 0 through Length-1. An empty array gives -1, which is then raised to 0.
    /// </summary>
    public int _GameSessionIndex
    {
        get { return _gameSessionIndex; }
        set
        {
            if (value > _gameSessionContainers.Length-1)
            {
                value = _gameSessionContainers.Length-1;
            }

            if (value < 0)
            {
                value = 0;
            }

            _gameSessionIndex = value;
        }
    }

    private void Awake()
    {
        _mapInstance = GetComponent<MapInstance>();
    }

    private void Start()
    {
        //loop through each game session container and hide environment objects and put away network objects as well
        for (int i = 0; i < _gameSessionContainers.Length; i++)
        {
            for (int j = 0; j < _gameSessionContainers[i]._environmentObjects.Length; j++)
            {
                _gameSessionContainers[i]._environmentObjects[j].SetActive(false);
            }

            if (isServer)
            {
                for (int c = 0; c < _gameSessionContainers[i]._networkObjects.Length; c++)
                {
                    NetworkServer.UnSpawn(_gameSessionContainers[i]._networkObjects[c].gameObject);
                    _gameSessionContainers[i]._networkObjects[c].gameObject.SetActive(false);
                }
            }
        }

        Init_GameSession();

    }

    /// <summary>
    /// Runs only on the server. Clients learn the choice through the SyncVar index.
    /// </summary>
    [ServerCallback]
    public void Init_GameSession()
    {
        //if there is a quest running on this map, return.
        if (_mapInstance._questName != string.Empty) return;

        //generate a random environment and its associated network objects to spawn.
        _GameSessionIndex = Random.Range(0, _gameSessionContainers.Length);

        //loop through this randomly designated environment and spawn all of its network objects.
        for (int i = 0; i < _gameSessionContainers[_gameSessionIndex]._networkObjects.Length; i++)
        {
            _gameSessionContainers[_gameSessionIndex]._networkObjects[i].gameObject.SetActive(true);
            NetworkServer.Spawn(_gameSessionContainers[_gameSessionIndex]._networkObjects[i].gameObject);
        }
    }

    /// <summary>
    /// Clients use the synced index here, so they show the environment the server chose. Objects
    /// are re-enabled and reparented every frame.
    /// </summary>
    private void Update()
    {
        //if there is a quest running on this map, return.
        if (_mapInstance._questName != string.Empty) return;

        //update all game generated environment objects with the map's environment group
        for (int i = 0; i < _gameSessionContainers[_gameSessionIndex]._environmentObjects.Length; i++)
        {
            _gameSessionContainers[_gameSessionIndex]._environmentObjects[i].SetActive(true);
            _gameSessionContainers[_gameSessionIndex]._environmentObjects[i].transform.SetParent(_mapInstance._environmentGroup.transform);
        }
    }
}
