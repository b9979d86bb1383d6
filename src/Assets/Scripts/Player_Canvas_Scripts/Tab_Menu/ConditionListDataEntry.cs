/*
 * Draws one active condition each frame: its icon and, for conditions that are not permanent, the
 * remaining duration rounded to a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConditionListDataEntry : MonoBehaviour
{
    [Header("Condition Cell ListData")]
    public ConditionData _conditionData;
    [SerializeField] Image _conditionIcon = null;
    [SerializeField] Text _conditionDurationCounter = null;

    void Update() => Handle_ConditionData();

    void Handle_ConditionData()
    {
        // A row with no condition asset assigned is left as it is.
        if (!_conditionData._scriptableCondition)
            return;

        // The image is hidden when the condition has no icon, and the sprite is replaced only when
        // one exists.
        _conditionIcon.enabled = _conditionData._scriptableCondition._conditionIcon;
        if (_conditionData._scriptableCondition._conditionIcon)
            _conditionIcon.sprite = _conditionData._scriptableCondition._conditionIcon;

        if (_conditionData._scriptableCondition._isPermanent)
        {
            _conditionDurationCounter.enabled = false;
        }
        else
        {
            _conditionDurationCounter.enabled = true;
            // Mathf.RoundToInt rounds halves to the even number, so 2.5 shows 2 and 3.5 shows 4.
            int _durationTime = Mathf.RoundToInt(_conditionData._currentDuration);
            _conditionDurationCounter.text = string.Format("{0}", _durationTime);
        }
    }
}
