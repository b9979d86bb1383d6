/*
 * A component with no fields and no behavior.
 */
using UnityEngine;

public class LerpScale : MonoBehaviour
{
}
