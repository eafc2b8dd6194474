/*
 * Base for notification panels: ShowNotification only caches the CanvasGroup and RectTransform for
 * subclasses, and disabling the panel hides it and stops its coroutines.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationPanel : MonoBehaviour 
{
    public Text varText;
    public float maxShowTime;

    protected CanvasGroup cg;
    protected RectTransform rectTransform;

    public virtual void ShowNotification(string value)
    {
        cg = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    void OnDisable()
    {
        if (cg != null)
            cg.alpha = 0;

        StopAllCoroutines();
    }
}
