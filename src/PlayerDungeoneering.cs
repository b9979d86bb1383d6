/*
 * Three flags recording which dungeon keys the player holds.
 */
using UnityEngine;

public class PlayerDungeoneering : MonoBehaviour
{
    [Header("Dungeon Keys")]
    public bool _hasRubyKey = false;
    public bool _hasSapphireKey = false;
    public bool _hasEmeraldKey = false;
}
