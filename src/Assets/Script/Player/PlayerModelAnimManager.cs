/*
 * Inspector links from the player model to the player's main components.
 */
using UnityEngine;

public class PlayerModelAnimManager : MonoBehaviour
{
    [Header("Player References")]
    public Player _player = null;
    public PlayerCombat _pCombat = null;
    public PlayerSound _pSound = null;
    public PlayerVisual _pVisual = null;
}
