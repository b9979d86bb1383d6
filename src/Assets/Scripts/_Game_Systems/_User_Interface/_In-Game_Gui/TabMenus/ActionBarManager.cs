/*
 * Refreshes the action bar every frame from the local player's casting component. For each slot it
 * shows the loadout skill's icon and a cooldown fill, and it adds a scale-and-glow highlight to
 * the slot picked by Set_HighlightedSlot. All per-slot arrays, including the player's loadout and
 * cooldowns, are indexed by slot, so each needs at least as many entries as _actionSlotTransforms.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionBarManager : MonoBehaviour
{
    public static ActionBarManager _current;

    [Header("Action Bar Slots")]
    public Transform[] _actionSlotTransforms = new Transform[6];
    [SerializeField] Image[] _actionSlotIcons = new Image[6];
    [SerializeField] Image[] _actionSlotCooldownFills = new Image[6];
    [SerializeField] float _slotScaleSpeed = 8f;
    [SerializeField] float _highlightScale = 1.2f;

    [Header("Slot Highlight")]
    public bool _isHighlightingSlot = false;
    public int _currentHighlightedSlotIndex = 0;

    /// <summary>
    /// Filled in Start with one entry per slot; _cooldownMax holds the longest cooldown seen since
    /// each slot's current cooldown began.
    /// </summary>
    Vector3[] _restingScales;
    float[] _cooldownMax;

    void Awake() { _current = this; }

    void Start()
    {
        _restingScales = new Vector3[_actionSlotTransforms.Length];
        _cooldownMax = new float[_actionSlotTransforms.Length];
        for (int i = 0; i < _actionSlotTransforms.Length; i++)
        {
            _restingScales[i] = _actionSlotTransforms[i].localScale;
        }
    }

    void Update()
    {
        PlayerCasting _pCast = Player._mainPlayer ? Player._mainPlayer.GetComponent<PlayerCasting>() : null;

        for (int i = 0; i < _actionSlotTransforms.Length; i++)
        {
            // Highlight glow and scale settle back to rest.
            bool _highlighted = _isHighlightingSlot && i == _currentHighlightedSlotIndex;
            Vector3 _targetScale = _highlighted ? _restingScales[i] * _highlightScale : _restingScales[i];
            // Each frame the scale moves a speed-times-delta share of the remaining gap, so it
            // eases in; at 60 fps with speed 8 that share is about 13%.
            _actionSlotTransforms[i].localScale = Vector3.Lerp(_actionSlotTransforms[i].localScale, _targetScale, _slotScaleSpeed * Time.deltaTime);
            CanvasGroup _glow = _actionSlotTransforms[i].GetComponentInChildren<CanvasGroup>();
            // A highlighted slot glows fully at once; other slots fade at 2 alpha per second, so a
            // full glow is gone in half a second.
            _glow.alpha = _highlighted ? 1f : Mathf.MoveTowards(_glow.alpha, 0f, 2f * Time.deltaTime);

            ScriptableSkill _skill = _pCast ? _pCast._skillLoadoutSlots[i]._scriptSkill : null;
            _actionSlotIcons[i].enabled = _skill;
            if (_skill) _actionSlotIcons[i].sprite = _skill._skillIcon;

            // Cooldown fill from the highest cooldown seen since it started.
            float _coolDown = _pCast ? _pCast._skillCoolDowns[i] : 0f;
            // A zero or rising value resets the maximum, so the fill is remaining time over
            // starting time; a 4 s cooldown with 1 s left shows 0.25.
            if (_coolDown > _cooldownMax[i] || _coolDown <= 0f) _cooldownMax[i] = _coolDown;
            _actionSlotCooldownFills[i].fillAmount = _coolDown > 0f ? _coolDown / _cooldownMax[i] : 0f;
        }
    }

    public void Set_HighlightedSlot(int _index)
    {
        _isHighlightingSlot = true;
        _currentHighlightedSlotIndex = _index;
    }

    public void Clear_HighlightedSlot()
    {
        _isHighlightingSlot = false;
    }
}
