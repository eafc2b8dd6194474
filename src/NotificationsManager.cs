using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a short notice on the panel of its type (one panel per NotificationType, in its order)
/// for the panel's maxShowTime. Scenes without a NotificationsManager show none.
/// </summary>
public class NotificationsManager : MonoBehaviour
{
    public enum NotificationType
    {
        PlusCrystal,
        MinusCrystal,
        NewLevel
    }

    public NotificationPanel[] notificationPanels;

    public static void ShowNotification(NotificationType type, string value)
    {
        NotificationsManager manager = FindObjectOfType<NotificationsManager>();
        if (manager != null)
            manager.Show(manager.notificationPanels[(int)type], value);
    }

    void Show(NotificationPanel panel, string value)
    {
        panel.varText.text = value;
        panel.gameObject.SetActive(true);
        panel.GetComponent<CanvasGroup>().alpha = 1;
        panel.ShowNotification(value);

        // A new notice of the same type restarts the time shown.
        panel.StopAllCoroutines();
        panel.StartCoroutine(HideCor(panel));
    }

    IEnumerator HideCor(NotificationPanel panel)
    {
        yield return new WaitForSeconds(panel.maxShowTime);
        panel.gameObject.SetActive(false);
    }
}
