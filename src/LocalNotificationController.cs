/*
 * Static wrappers around the UTNotifications Manager that schedule one-off or repeating local
 * notifications and cancel them. The ELocalNotification value serves as the notification ID, so
 * each zone can be cancelled on its own.
 */
using UnityEngine;
using UTNotifications;
using System.Collections.Generic;

public class LocalNotificationController : MonoBehaviour {

    public static  void SendRepeatingNotification(ELocalNotification Zone, double delay,double timeOut, string title, string message, Dictionary<string, string> userData)
    {
        // The double delay and timeOut are cast to int, dropping any fraction (2.9 becomes 2); the
        // Zone number is the same ID that CancelNotification uses later.
        Manager.Instance.ScheduleNotificationRepeating((int)delay, (int)timeOut, title, message, (int)Zone, userData, null, -1, null);
    }
    public static void SendNotification(ELocalNotification Zone, double delay, string title, string message, Dictionary<string, string> userData)
    {
        Manager.Instance.ScheduleNotification((int)delay, title, message, (int)Zone, userData, null, -1, null);
    }
    public static void CancelAll()
    {
        Manager.Instance.CancelAllNotifications();
    }
    public static void CancelNotification(ELocalNotification Zone)
    {
        Manager.Instance.CancelNotification((int)Zone);
    }    
}
