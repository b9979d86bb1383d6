/*
 * Singleton that shows or hides one loading-screen object and keeps _isLoadingScreen in step;
 * Awake sets _current so other code can call it.
 */
using UnityEngine;

public class LoadSceneManager : MonoBehaviour
{
    public static LoadSceneManager _current;

    [Header("Loading Screen")]
    [SerializeField] GameObject _loadScreenObject = null;
    public bool _isLoadingScreen = false;

    void Awake() { _current = this; }

    public void Init_LoadScreen()
    {
        _isLoadingScreen = true;
        _loadScreenObject.SetActive(true);
    }

    public void Disable_LoadScreen()
    {
        _isLoadingScreen = false;
        _loadScreenObject.SetActive(false);
    }
}
