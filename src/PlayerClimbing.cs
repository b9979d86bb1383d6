/*
 * Empty player component for climbing, with no behaviour of its own.
 */
using UnityEngine;

public class PlayerClimbing : MonoBehaviour
{
}
