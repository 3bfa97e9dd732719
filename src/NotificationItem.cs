/*
 * Shows one notification's text in its serialized Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationItem : MonoBehaviour
{
    [SerializeField] private Text Text;

    public void SetupNotification(string text)
    {
        Text.text = text;
    }
}
