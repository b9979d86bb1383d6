/*
 * A singleton console that appends each status message as a new line to a UI Text and also writes
 * it to Unity's log.
 */
using UnityEngine;
using UnityEngine.UI;

public class HostConsole : MonoBehaviour
{
    public static HostConsole _current;

    [Header("Host Console")]
    [SerializeField] Text _consoleText = null;
    public bool _isOpen = false;
    public bool _focusedInInput = false;

    void Awake() { _current = this; }

    public void Init_NetworkStatusMessage(string _message)
    {
        _consoleText.text += $"{_message}\n";
        Debug.Log(_message);
    }
}
