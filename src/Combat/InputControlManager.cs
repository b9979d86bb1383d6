/*
 * Holds the key bindings and, each frame, turns the WASD keys into movement axes and the mouse's
 * horizontal motion into a look axis. Other scripts read them through a static instance set in
 * Awake. The movement axes are zeroed while the main player is in a UI, except when the zone
 * selection window is open.
 */
using UnityEngine;

public class InputControlManager : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent instance to wake.
    /// </summary>
    public static InputControlManager current;

    [Header("Input Profile")]
    public InputControlProfile inputProfile = new InputControlProfile();
    public AnalogAxisType axisType = AnalogAxisType.Axis_Mouse;
    public bool isLockDirectionToggled = false;

    [Header("Keys")]
    public KeyCode jump = KeyCode.Space;
    public KeyCode dash = KeyCode.LeftShift;
    public KeyCode attack = KeyCode.Mouse0;
    public KeyCode interact = KeyCode.E;
    public KeyCode lockDirection = KeyCode.LeftControl;
    public KeyCode statMenu = KeyCode.Tab;
    public KeyCode target = KeyCode.Mouse2;
    public KeyCode swapWeapon = KeyCode.Q;
    public KeyCode actionBar_0 = KeyCode.Alpha1;
    public KeyCode actionBar_1 = KeyCode.Alpha2;
    public KeyCode actionBar_2 = KeyCode.Alpha3;
    public KeyCode actionBar_3 = KeyCode.Alpha4;
    public KeyCode actionBar_4 = KeyCode.Alpha5;
    public KeyCode actionBar_5 = KeyCode.Alpha6;

    [Header("Axis Input")]
    public float horiz_input;
    public float vert_input;
    public float altHoriz_input;

    void Awake() { current = this; }

    void Update()
    {
        // Each axis is -1, 0 or 1; holding both D and A gives 1 - 1 = 0.
        horiz_input = (Input.GetKey(KeyCode.D) ? 1f : 0f) - (Input.GetKey(KeyCode.A) ? 1f : 0f);
        vert_input = (Input.GetKey(KeyCode.W) ? 1f : 0f) - (Input.GetKey(KeyCode.S) ? 1f : 0f);
        altHoriz_input = Input.GetAxis("Mouse X");

        // no walking while a menu is open (the zone select window lets the player walk away).
        if (Player._mainPlayer && Player._mainPlayer._inUI && !ZoneSelectionManager._current._isOpen) horiz_input = vert_input = 0f;
    }
}
