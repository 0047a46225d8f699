// Stand-in for Unity's Android notifications package: channels and notifications are recorded, nothing is shown.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public enum Importance { None, Low, Default, High }

    /// <summary>
    /// Unity's channel also has settings such as badges, lights and vibration; this stub keeps only
    /// these four.
    /// </summary>
    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }
        public DateTime FireTime { get; set; }
    }

    public class SentNotification
    {
        public int Id;
        public string ChannelId;
        public AndroidNotification Notification;
    }

    public static class AndroidNotificationCenter
    {
        public static readonly Dictionary<string, AndroidNotificationChannel> Channels = new Dictionary<string, AndroidNotificationChannel>();
        // Every notification sent and not yet cancelled, scheduled (FireTime ahead) or displayed (FireTime passed).
        public static readonly List<SentNotification> Notifications = new List<SentNotification>();
        static int lastId;

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            Channels[channel.Id] = channel;
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            Notifications.Add(new SentNotification { Id = ++lastId, ChannelId = channelId, Notification = notification });
            return lastId;
        }

        public static void CancelAllNotifications()
        {
            Notifications.Clear();
        }

        public static void CancelAllDisplayedNotifications()
        {
            // Unity clears the notifications already shown on the device; here, shown means a
            // FireTime not after now.
            Notifications.RemoveAll(n => n.Notification.FireTime <= DateTime.Now);
        }

        public static void CancelAllScheduledNotifications()
        {
            Notifications.RemoveAll(n => n.Notification.FireTime > DateTime.Now);
        }
    }
}
