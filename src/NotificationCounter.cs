/*
 * Shows a badge count. SetNotifications stores the number, notifies any listener, hides the object
 * at zero or below, and otherwise writes the number into the sprite-font text, e.g. 3 shows "3".
 */
using System;
using MideRel.Utils;
using UnityEngine;

public class NotificationCounter : MonoBehaviour
{
    // Number that shows the amount
    public exSpriteFont NotificationText;

    public int NotificationCount { get; private set; }
    public Action OnNotificationCountChange;

    public void SetNotifications(int amount)
    {
        NotificationCount = amount;

        if (OnNotificationCountChange != null)
        {
            OnNotificationCountChange();
        }

        gameObject.SetActive(amount > 0);

        if (amount == 0) return;

        NotificationText.text = amount.ToString();
        NotificationText.Commit();
    }
}
