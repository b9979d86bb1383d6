// Stand-in for the MeleeWeaponTrail component (holds its trail colours; no trail is drawn); not its code.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public Color[] _colors;
}
