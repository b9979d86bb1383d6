/*
 * Shows a short-lived error message. Init_ErrorPrompt sets the text, logs it and restarts a timer,
 * which Update counts down and applies as the text's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPromptTextManager : MonoBehaviour
{
    public static ErrorPromptTextManager current;

    [Header("Error Prompt")]
    [SerializeField] Text _errorPromptText = null;
    [SerializeField] float _promptTime = 2.5f;
    float _promptTimer = 0f;

    void Awake() { current = this; }

    void Update()
    {
        if (_promptTimer > 0f) _promptTimer -= Time.deltaTime;

        // Fades out over the last second.
        Color _color = _errorPromptText.color;
        // The timer is used directly as alpha, so with the default 2.5 s the text stays opaque for
        // 1.5 s; a negative overshoot clamps to 0.
        _color.a = Mathf.Clamp01(_promptTimer);
        _errorPromptText.color = _color;
    }

    public void Init_ErrorPrompt(string _message)
    {
        _errorPromptText.text = _message;
        _promptTimer = _promptTime;
        Debug.Log(_message);
    }
}
