/*
 * Slides, scales or fades a UI element toward one of two states chosen by isEnabled, which other
 * scripts set each frame. Start snaps the element straight to the current state, and LateUpdate
 * then eases it toward whichever state the flag selects.
 */
using UnityEngine;

public class MenuElement : MonoBehaviour
{
    public bool isEnabled;
    public void EnableElement(bool isTrue) { isEnabled = isTrue; }
    private RectTransform menuRect = null;
    [SerializeField]
    Vector2[] rectValue = new Vector2[2];
    [SerializeField]
    float lerpSpeed = 0;
    [SerializeField]
    CanvasGroup _canvasGroup = null;

    enum LerpType
    {
        Positional,
        Scale,
        Fade
    }
    [SerializeField]
    LerpType lerpType = LerpType.Positional;
    void Start()
    {
        menuRect = GetComponent<RectTransform>();

        switch (lerpType)
        {
            case LerpType.Positional:
                if (isEnabled)
                    menuRect.anchoredPosition = rectValue[0];
                else
                    menuRect.anchoredPosition = rectValue[1];
                break;
            case LerpType.Scale:
                if (isEnabled)
                    menuRect.localScale = rectValue[0];
                else
                    menuRect.localScale = rectValue[1];
                break;
            case LerpType.Fade:
                if (isEnabled)
                    _canvasGroup.alpha = 1;
                else
                    _canvasGroup.alpha = 0;
                break;
        }
    }

    /// <summary>
    /// Running in LateUpdate means flags set during other scripts' Update calls take effect in the
    /// same frame.
    /// </summary>
    void LateUpdate()
    {
        switch (lerpType)
        {
            case LerpType.Positional:
                if (isEnabled)
                {
                    menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[0], lerpSpeed * Time.deltaTime);
                }
                else
                {
                    menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[1], lerpSpeed * Time.deltaTime);
                }
                break;

            case LerpType.Scale:
                if (isEnabled)
                {
                    menuRect.localScale = Vector2.Lerp(menuRect.localScale, rectValue[0], lerpSpeed * Time.deltaTime);
                }
                else
                {
                    menuRect.localScale = Vector2.Lerp(menuRect.localScale, rectValue[1], lerpSpeed * Time.deltaTime);
                }
                break;
            case LerpType.Fade:
                if (isEnabled)
                {
                    _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 1, lerpSpeed * Time.deltaTime);
                }
                else
                {
                    _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 0, lerpSpeed * Time.deltaTime);
                }
                break;
        }
    }
}
