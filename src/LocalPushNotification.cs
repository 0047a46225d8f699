/*
 * Schedules and clears Android local notifications on a single channel. On Awake, and whenever the
 * app regains focus, it cancels every pending and shown notification; Awake also registers the
 * channel that the static schedulers post to. SetAllNotifications is the scheduling entry point:
 * it posts at most one life-refill notice per day of the month and one reminder tied to the
 * player's registration time. The static methods can run without an instance, but they post to a
 * channel id that only Awake registers.
 */
using UnityEngine;
using Unity;
using Unity.Notifications.Android;
using System;

public class LocalPushNotification : MonoBehaviour
{
    void Awake()
    {
        // Clears before registering, so a fresh launch starts with no leftover notices.
        ClearAllNotifications();
        CreateNotificationChannel();
    }

    private void CreateNotificationChannel()
    {
        AndroidNotificationChannel channel = new AndroidNotificationChannel
        {
            Id = "1001",
            Name = "24Hour",
            Importance = Importance.High,
            Description = "send after 24 hours"
        };
        AndroidNotificationCenter.RegisterNotificationChannel(channel);
    }

    /// <summary>
    /// Posts to channel "1001" and fires addSeconds after local now. Every caller discards the id
    /// returned by SendNotification.
    /// </summary>
    private static int SetNotification(string msg, int addSeconds)
    {
        return AndroidNotificationCenter.SendNotification(
            new AndroidNotification()
            {
                Title = "CoCo Town",
                Text = msg,
                SmallIcon = "icon_0",
                LargeIcon = "icon_1",
                FireTime = DateTime.Now.AddSeconds(addSeconds)
            },
            "1001"
        );
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus == true) //앱 포커스 다시 잡으면 다 떼기.
        {
            ClearAllNotifications();
        }
    }

    private void ClearAllNotifications()
    {
        // Three cancel calls, so that both scheduled and already displayed notifications are
        // removed.
        AndroidNotificationCenter.CancelAllNotifications();
        AndroidNotificationCenter.CancelAllDisplayedNotifications();
        AndroidNotificationCenter.CancelAllScheduledNotifications();
    }

    public static void SetNewUserNotification(int addSeconds)
    {
        SetNotification("🔵🔴🔵🔵 You look like you need some 3-match time!", addSeconds);
    }

    public static void LifeRefilled()
    {
        // Compares only the day of the month, so at most one refill notice is posted per day
        // number. The delay is the life data's remainTime, in seconds.
        if(DataManager.StatisticInfo.LifeNotificationSendDate != DateTime.Now.Day)
        {
            SetNotification("You just received a new life! It's time to play Coco Town!", DataManager.UserInfo.lifeData.remainTime);
            DataManager.StatisticInfo.LifeNotificationSendDate = DateTime.Now.Day;
        }
    }

    public static void SetAllNotifications()
    {
        // Without a DataManager instance nothing is scheduled, since both notices read its data.
        if(Singleton<DataManager>.Instance == null)
        {
            return;
        }

        LifeRefilled();


        // Seconds left in the first 24 hours after registration, with regDate compared against the
        // Unix time of now. For example, a player registered 20000 s ago gives 86400 - 20000 =
        // 66400.
        long secondsLeftOfFirstDay = 86400 - (GlobalFunctions.ToUnixTime(DateTime.UtcNow) - DataManager.UserInfo.regDate);

        // Once the first day has passed, the reminder is set 12 hours out instead.
        if (secondsLeftOfFirstDay > 0)
        {
            SetNewUserNotification((int)secondsLeftOfFirstDay);
        }
        else
        {
            SetNewUserNotification(43200);  //12시간
        }
    }



}
