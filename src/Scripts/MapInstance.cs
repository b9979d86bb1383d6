/*
 * A component that holds inspector-set map and quest names, a zone type that defaults to Safe, and
 * an environment GameObject.
 */
using UnityEngine;

public class MapInstance : MonoBehaviour
{
    [Header("Map Instance")]
    public string _mapName = string.Empty;
    public string _questName = string.Empty;
    public ZoneType _zoneType = ZoneType.Safe;
    public GameObject _environmentGroup = null;
}
