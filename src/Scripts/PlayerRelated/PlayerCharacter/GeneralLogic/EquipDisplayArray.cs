/*
 * Holds an inspector-set array of GameObjects used for equipment display.
 */
using UnityEngine;

public class EquipDisplayArray : MonoBehaviour
{
    [Header("Equip Display Array")]
    public GameObject[] _displayArray;
}
