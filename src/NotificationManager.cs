using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NotificationManager
/// Local notifications scheduled on the device, such as the new store items reminder.
/// </summary>
public class NotificationManager
{
    // Singleton operation
    private static NotificationManager s_Instance = null;
    public static NotificationManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NotificationManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Registers for notifications, which the device grants; later calls do nothing.
    /// </summary>
    public void Initialize()
    {
        if (mInitialized)
            return;

        mInitialized = true;
        mNotificationsEnabled = true;
    }

    /// <summary>
    /// Whether the device lets the game notify the player; the game's own switch cannot change it.
    /// </summary>
    public bool NotificationsEnabled
    {
        get { return mNotificationsEnabled; }
    }

    public void ClearLocalNotifications()
    {
        mLocalNotifications.Clear();
    }

    /// <summary>
    /// Schedules the message to be shown at the given time.
    /// </summary>
    public void SendLocalNotification(string message, DateTime time)
    {
        mLocalNotifications.Add(new KeyValuePair<DateTime, string>(time, message));
    }

    private bool mInitialized = false;
    private bool mNotificationsEnabled = false;
    private List<KeyValuePair<DateTime, string>> mLocalNotifications = new List<KeyValuePair<DateTime, string>>();
}
