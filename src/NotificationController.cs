 /*
  * Schedules local Android notifications when the app is paused or quit. On return, it picks a
  * gift from the notifications whose delay passed while the player was away. LeavingGame and
  * ReturningToGame share the ingame flag and the out_game action time, and GetNotificationGift
  * hands out the chosen gift once.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Enums;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class LocalNotificationInfo
{
    public int NotificationId;
    public int DelayInMinutes;
    public string Title;
    public string Message;
    public GiftType GiftType;
    public int GiftQty;
}

[ShowOdinSerializedPropertiesInInspector]
public class NotificationController : MonoBehaviour
{
    private LocalNotificationInfo gift;

    [SerializeField]
    private List<LocalNotificationInfo> localNotifications = new List<LocalNotificationInfo>();

    /// <summary>
    /// A second ReturningToGame without a LeavingGame in between does nothing, so Start and a later
    /// unpause do not handle the same return twice.
    /// </summary>
    private bool ingame;

    public static NotificationController instance;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ReturningToGame();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            LeavingGame();
        }
        else
        {
            ReturningToGame();
        }
    }

    private void OnApplicationQuit()
    {
        LeavingGame();
    }

    private void ReturningToGame()
    {
        if (ingame) return;
        ingame = true;
        if (!PlayerPrefs.HasKey("out_game_time")) return;
        double outGameTime = CUtils.GetCurrentTime() - CUtils.GetActionTime("out_game");
        var restTimeMinutes = outGameTime / 60d;
        // For example, with delays of 60 and 1440 for ids 1 and 2 and 120 minutes away, only id 1
        // qualifies. When several qualify, the highest NotificationId wins. If none qualify, an
        // earlier gift that was never claimed is kept.
        var notifications = localNotifications.Where(n => restTimeMinutes > n.DelayInMinutes);
        if (notifications.Count() > 0)
        {
            gift = CExtension.MaxBy(notifications, c => c.NotificationId);
        }

    }

    public LocalNotificationInfo GetNotificationGift()
    {
        var gift = this.gift;
        this.gift = null;
        return gift;
    }

    private void LeavingGame()
    {
        ingame = false;
        // Cancelling first stops repeated pauses from piling up duplicate notifications.
        CancelAllNotifications();
        ScheduleAllNotifications();
        CUtils.SetActionTime("out_game");
    }

    private void ScheduleAllNotifications()
    {
        localNotifications.ForEach(
            n => ScheduleNotification(n.Title, n.Message, n.DelayInMinutes));
    }

    private void CancelAllNotifications()
    {
        NotificationManager.CancelAll();
    }

    private void ScheduleNotification(string title, string message, double minutesFromNow)
    {
        NotificationManager.SendWithAppIcon(
            TimeSpan.FromMinutes(minutesFromNow), title, message,
            new Color32(0xfC, 0x49, 0xA2, 255), NotificationIcon.Lullo, false);
    }
}
