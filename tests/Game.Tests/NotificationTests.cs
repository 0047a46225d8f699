/*
 * Checks that the game schedules two local Android notifications when it loses focus or quits, and
 * clears them when focus returns. Each test drives a GameRun, then reads the notifications
 * recorded by AndroidNotificationCenter. AssertFiresIn checks one notice's channel, title, icons
 * and fire delay.
 */
using System;
using System.Linq;
using Unity.Notifications.Android;
using Xunit;

// Issue 10, local notifications: a save schedules the life and new-user notices, a regained focus cancels them.
public class NotificationTests
{
    const string LifeText = "You just received a new life! It's time to play Coco Town!";
    const string NewUserText = "🔵🔴🔵🔵 You look like you need some 3-match time!";

    static void AssertFiresIn(int seconds, string text)
    {
        // Single fails if no notification or more than one carries this text, so a duplicated
        // schedule is caught here.
        SentNotification sent = AndroidNotificationCenter.Notifications.Single(n => n.Notification.Text == text);
        Assert.Equal(("1001", "CoCo Town", "icon_0", "icon_1"),
            (sent.ChannelId, sent.Notification.Title, sent.Notification.SmallIcon, sent.Notification.LargeIcon));
        // The window runs from 30 s short to 1 s over, e.g. 86370 to 86401 for the one-day notice.
        Assert.InRange((sent.Notification.FireTime - DateTime.Now).TotalSeconds, seconds - 30, seconds + 1);
    }

    [Fact]
    public void FocusOffSchedulesTheLifeAndNewUserNoticesAndFocusOnCancelsThem()
    {
        using var run = new GameRun();
        run.ToLobby();
        Assert.Equal(Importance.High, AndroidNotificationCenter.Channels["1001"].Importance);
        Assert.Empty(AndroidNotificationCenter.Notifications);

        run.Do("focus off");
        Assert.Equal(2, AndroidNotificationCenter.Notifications.Count);
        // The life notice is due when the life timer's remaining seconds run out.
        AssertFiresIn(DataManager.UserInfo.lifeData.remainTime, LifeText);
        AssertFiresIn(86400, NewUserText);

        run.Do("focus on");
        Assert.Empty(AndroidNotificationCenter.Notifications);
    }

    [Fact]
    public void QuitSchedulesTheNoticesToo()
    {
        using var run = new GameRun();
        run.ToLobby();
        try
        {
            run.Do("quit");
        }
        finally
        {
            // Called even when quit throws, so the quit state does not leak into later tests.
            GameRun.ForgetQuit();
        }
        // Order matters: the life notice is scheduled before the new-user one.
        Assert.Equal(new[] { LifeText, NewUserText }, AndroidNotificationCenter.Notifications.Select(n => n.Notification.Text));
    }

    [Fact]
    public void TheLifeNoticeGoesOnceADayAndTheNewUserNoticeIn12HoursOnceTheFirstDayIsOver()
    {
        using var run = GameRun.AtLevel(1, user =>
        {
            user["is_new"] = false;
            // Registered 30 hours (108000 s) ago, past the first day, so the new-user notice moves
            // to 43200 s.
            user["regDate"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 30 * 3600;
            // Marked as sent today, so no life notice is scheduled and only the new-user one
            // remains.
            user["statisticInfo"]["LifeNotificationSendDate"] = DateTime.Now.Day;
        });

        run.Do("focus off");
        Assert.Single(AndroidNotificationCenter.Notifications);
        AssertFiresIn(43200, NewUserText);
    }
}
