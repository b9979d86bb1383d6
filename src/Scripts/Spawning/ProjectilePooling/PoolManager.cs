/*
 * Keeps reusable objects as inactive children of one container. RequestObject reactivates a
 * matching inactive child or instantiates the prefab of that name, unparents it and can schedule
 * its return; returning deactivates it and parents it back. At most one return timer is kept per
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public static PoolManager _current;

    [Header("Pool Manager")]
    [SerializeField] private GameObject[] _poolPrefabs;
    [SerializeField] private Transform _poolContainer = null;
    private readonly Dictionary<GameObject, Coroutine> _returnTimers = new Dictionary<GameObject, Coroutine>();

    /// <summary>
    /// The last instance to wake becomes the shared one.
    /// </summary>
    private void Awake() => _current = this;

    public GameObject RequestObject(string _objectName, float _returnTime)
    {
        GameObject _obj = null;
        for (int i = 0; i < _poolContainer.childCount; i++)
        {
            GameObject _child = _poolContainer.GetChild(i).gameObject;
            if (!_child.activeSelf && _child.name == _objectName) { _obj = _child; break; }
        }

        if (!_obj)
        {
            for (int i = 0; i < _poolPrefabs.Length; i++)
            {
                if (_poolPrefabs[i].name != _objectName) continue;
                _obj = Instantiate(_poolPrefabs[i]);
                _obj.name = _objectName;
                break;
            }
            // An unknown name yields null.
            if (!_obj) return null;
        }

        _obj.transform.SetParent(null);
        _obj.SetActive(true);

        // A handed-out object's old timer is stopped, so it is not pulled back early by an earlier
        // request.
        if (_returnTimers.Remove(_obj, out Coroutine _oldTimer)) StopCoroutine(_oldTimer);
        // A time of zero or less schedules nothing; the caller must return the object with
        // Init_ReturnObjectToContainer.
        if (_returnTime > 0) _returnTimers[_obj] = StartCoroutine(Return_ObjectAfterTime(_obj, _returnTime));
        return _obj;
    }

    IEnumerator Return_ObjectAfterTime(GameObject _obj, float _time)
    {
        yield return new WaitForSeconds(_time);
        // Objects destroyed meanwhile are skipped.
        if (_obj) Init_ReturnObjectToContainer(_obj);
    }

    public void Init_ReturnObjectToContainer(GameObject _obj)
    {
        _obj.SetActive(false);
        _obj.transform.SetParent(_poolContainer);
    }
}
