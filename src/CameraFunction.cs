/*
 * Follow camera driven from LateUpdate. Escape toggles a free camera, and the cursor unlocks while
 * the camera is free or the player is in a UI. While the cursor is locked, mouse input turns the
 * yaw, and the rig eases toward the player plus an offset at the fixed pitch _RotX.
 */
using UnityEngine;

public class CameraFunction : MonoBehaviour
{
    public static CameraFunction _current;

    [Header("Camera Follow")]
    public Camera _mainCamera = null;
    public Vector3 positionAdjust = Vector3.zero;
    public float inputSensitivity = 2f;
    public float step = 12f;
    public float _RotX = 12f;
    public float _RotY = 0f;
    public bool unlockedCamera = false;

    [Header("Camera Shake")]
    public MilkShake.Shaker MyShaker = null;
    public MilkShake.ShakePreset ShakePreset = null;

    // Menus open at the end of last frame (they handle Escape themselves).
    bool _menuWasOpen = false;

    void Awake() { _current = this; }

    void LateUpdate()
    {
        Player _player = Player._mainPlayer;
        if (!_player)
            return;

        if (Input.GetKeyDown(KeyCode.Escape) && !_menuWasOpen)
            unlockedCamera = !unlockedCamera;
        // This is stored after the Escape check, so an Escape that closes a menu this frame still
        // sees the menu as open and does not also toggle the camera.
        _menuWasOpen = TabMenu._current._isOpen || SettingsManager._current._isOpen;

        bool _freeCursor = unlockedCamera || _player._inUI;
        Cursor.lockState = _freeCursor ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = _freeCursor;

        if (!_freeCursor)
            _RotY += InputControlManager.current.altHoriz_input * inputSensitivity;

        // Each frame the rig covers a step-times-delta share of the gap, about 20% at 60 fps with
        // a step of 12.
        transform.position = Vector3.Lerp(transform.position, _player.transform.position + positionAdjust, step * Time.deltaTime);
        transform.rotation = Quaternion.Euler(_RotX, _RotY, 0f);
    }
}
