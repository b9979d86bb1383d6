/*
 * Base list-row component holding a numeric data ID and a name label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListDataEntry : MonoBehaviour
{
    [Header("List Data Entry")]
    public int _dataID = 0;
    public Text _dataNameText = null;
}
