/*
 * Shows the current target's name, level and health bar each frame, plus an element icon when the
 * target is a creep. The panel is hidden by canvas alpha when there is no target. It is also
 * hidden, and the target cleared, whenever the main player's condition is not Active. Other code
 * sets the public target field, reaching the instance through _current, which Awake assigns.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetInfoDisplayManager : MonoBehaviour
{
    /*---------------------------------------------------------*/
    #region Target Info Display Variables
    /*---------------------------------------------------------*/

    [Header("Target Info Display")]
    public StatusEntity _setStatusEntityTarget = null;

    /// <summary>
    /// Current over maximum health, for example 30 / 120 = 0.25 on the fill image.
    /// </summary>
    float _healthFillAmount = 0;
    
    /*---------------------------------------------------------*/
    #region Exposed Reference Variables

    [Space]
    [SerializeField] CanvasGroup _displayGroup = null;
    [SerializeField] CanvasGroup _targetElementIconGroup = null;

    [Space]
    [SerializeField] Text _targetNameField = null;
    [SerializeField] Text _targetLevelCounter = null;
    [SerializeField] Image _targetHealthFill = null;
    [SerializeField] Image _targetElementIcon = null;

    #endregion
    /*---------------------------------------------------------*/

    #region Static Current Reference

    public static TargetInfoDisplayManager _current { get; private set; }

    #endregion

    /*---------------------------------------------------------*/
    #endregion

    void Awake()
    {
        // Each Awake overwrites the static, so with several instances the last one to wake becomes
        // _current.
        _current = this;
        _displayGroup.alpha = 0;
    }

    void Update()
    {
        Handle_TargetInfoDisplay();
    }

    void Handle_TargetInfoDisplay()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        // Unity's object truth test also treats a destroyed entity as missing, and assigning null
        // drops that stale reference.
        if (!_setStatusEntityTarget)
        {
            _setStatusEntityTarget = null;
            _displayGroup.alpha = 0;
        }
        else
        {
            if (Player._mainPlayer._currentPlayerCondition == PlayerCondition.Active)
            {
                _displayGroup.alpha = 1;

                // Both checks run, so an entity flagged as both player and creep ends up with the
                // creep's info, written second.
                if (_setStatusEntityTarget._isPlayer)
                {
                    Handle_TargetInfo(_setStatusEntityTarget._isPlayer);
                }
                if (_setStatusEntityTarget._isCreep)
                {
                    Handle_TargetInfo(_setStatusEntityTarget._isCreep);
                }
            }
            else
            {
                _setStatusEntityTarget = null;
                _displayGroup.alpha = 0;
            }
        }
    }

    void Handle_TargetInfo(Player _p)
    {
        PlayerStats pStats = _p.GetComponent<PlayerStats>();

        _targetNameField.text = _setStatusEntityTarget._isPlayer._nickname != null ? _setStatusEntityTarget._isPlayer._nickname : "";
        _targetLevelCounter.text = string.Format("{0}", pStats._currentLevel);
        // Players have no element icon here, so that group is hidden for them.
        _targetElementIconGroup.alpha = 0;

        // The float casts keep integer division from truncating: 30 / 120 would give 0 as ints.
        _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)pStats._statStruct._maxHealth;
        _targetHealthFill.fillAmount = _healthFillAmount;
    }

    void Handle_TargetInfo(Creep _c)
    {
        _targetNameField.text = _c._creepDisplayName != null ? _c._creepDisplayName : "";
        _targetLevelCounter.text = string.Format("{0}", _c._creepLevel);

        if (_c._combatElement == null)
        {
            // Creeps without their own element fall back to the default element from GameManager's
            // stat logics.
            _targetElementIcon.sprite = GameManager._current._statLogics._defaultCombatElement._elementIcon;
        }
        else
        {
            _targetElementIcon.sprite = _c._combatElement._elementIcon;
        }

        _targetElementIconGroup.alpha = 1;
        
        _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)_c._statStruct._maxHealth;
        _targetHealthFill.fillAmount = _healthFillAmount;
    }
}
