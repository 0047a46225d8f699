/*
 * Checks that a game start brings up AppsFlyer and Facebook, and that AppEventManager's events
 * reach FB with the expected names, funnel steps and parameters. The constructor resets
 * AppEventManager's static first-play flag and counter through reflection and empties what FB and
 * AppsFlyer have recorded, so each test sees only its own run. Show prints each logged event to
 * the test output, and Params picks the one event with a given name and, if asked, a given STEP.
 * The first test follows a first play into a cleared level. The second test starts with FirstOpen
 * already saved and expects only the level event.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Issue 10, analytics and SDKs: SDKInitializer starts AppsFlyer and Facebook, AppEventManager's events reach Facebook.
public class AnalyticsTests
{
    readonly ITestOutputHelper output;

    public AnalyticsTests(ITestOutputHelper output)
    {
        this.output = output;
        // AppEventManager keeps "first play" for the life of the process; each test here is a new process start.
        typeof(AppEventManager).GetField("isFirstPlay", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Reset along with the flag so that its count does not carry over from a test run earlier
        // in the same process.
        typeof(AppEventManager).GetField("cutscentCounter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        // What FB and AppsFlyer record is static, so it is cleared here and IsInitialized and the
        // logged events then reflect only this test's start.
        FB.Reset();
        AppsFlyer.Calls.Clear();
    }

    /// <summary>
    /// Gives the name, then the summed value in parentheses when the event has one, then key=value
    /// pairs joined by commas.
    /// </summary>
    static string Show(FB.LoggedEvent e) =>
        e.Name + (e.ValueToSum != null ? " (" + e.ValueToSum + ")" : "") + " " + string.Join(", ", e.Parameters.Select(p => p.Key + "=" + p.Value));

    /// <summary>
    /// Single throws unless exactly one event matches, so a duplicated or missing event fails the
    /// test; with no step given, STEP is never read and any event of that name matches.
    /// </summary>
    static Dictionary<string, object> Params(string name, string step = null) =>
        FB.LoggedEvents.Single(e => e.Name == name && (step == null || (string)e.Parameters["STEP"] == step)).Parameters;

    [Fact]
    public void AFirstPlaySendsTheLaunchFunnelAndTheLevelEventsToFacebook()
    {
        using var run = SaveTests.FirstStartToLobby();
        run.ToLevel();
        SaveTests.PlayLevel(run);
        output.WriteLine(string.Join("\n", FB.LoggedEvents.Select(Show)));

        // Sequence equality checks both order and count, so init must come after both setters and
        // must come only once.
        Assert.Equal(new[] { "setAppsFlyerKey YOUR_APPSFLYER_DEV_KEY", "setAppID YOUR_APP_ID", "init YOUR_APPSFLYER_DEV_KEY AppsFlyerTrackerCallbacks" }, AppsFlyer.Calls);
        Assert.True(FB.IsInitialized);
        // Compared in full and in order, so an extra, missing or repeated funnel step fails the
        // test.
        Assert.Equal(new[] { "00. App Launched", "01. Title Screen is Disaplyed", "02. Game Start Button Clicked", "03. Loading Resources Finished",
                "04. Tutorial Started", "05. Tutorial Ended", "06.Level Started1", "07.Level Cleared1" },
            FB.LoggedEvents.Where(e => e.Name == "INITIAL_LAUNCH_FUNNEL").Select(e => (string)e.Parameters["STEP"]));
        Assert.Equal(new[] { "00.Cutscene Started-EP1", "01.Cutscene Ended-EP1", "02.Cutscene Started-EP1", "03.Cutscene Ended-EP1" },
            FB.LoggedEvents.Where(e => e.Name == "INITIAL_LAUNCH_FUNNEL_OBJ").Select(e => (string)e.Parameters["STEP"]));
        Dictionary<string, object> launched = Params("INITIAL_LAUNCH_FUNNEL", "00. App Launched");
        Assert.Equal((SystemInfo.deviceUniqueIdentifier, "android"), ((string)launched["PLAYER_UID"], (string)launched["PLATFORM"]));
        // Every 5 s of the first session, its length so far.
        float[] times = FB.LoggedEvents.Where(e => e.Name == "FIRST_SESSION_TIME").Select(e => e.ValueToSum.Value).ToArray();
        // The values must run 0, 5, 10, … with no gap; together with the length check that
        // follows, the last value is at least 5 × 5 = 25 s.
        Assert.Equal(Enumerable.Range(0, times.Length).Select(i => 5f * i), times);
        Assert.True(times.Length >= 6);

        Dictionary<string, object> started = Params("LEVEL_STARTED");
        // Level 1, no earlier failures and 5 lives, read from the event's own parameter names.
        Assert.Equal((1, "android", 0, 5), ((int)started["LEVEL_NUMBER"], (string)started["DEVICE_PLATFORM"], (int)started["PREVIOUSLY_FAIL_COUNT"], (int)started["PLAYER_LIFE_REMAINS"]));
        Dictionary<string, object> cleared = Params("LEVEL_CLEARED");
        Dictionary<string, object> coins = Params("COIN_EARNED");
        Assert.Equal((1, 1), ((int)cleared["LEVEL_NUMBER"], (int)coins["LEVEL_NUMBER"]));
        Assert.Equal((int)coins["HOW_MANY_COIN"], (int)cleared["COIN_EARNED_TOTAL"]);
        // The bonus is the total less 500; for example, a total of 800 must log a bonus of 300.
        Assert.Equal((int)cleared["COIN_EARNED_TOTAL"] - 500, (int)cleared["COIN_BONUS"]);
        // This saved flag is what the next test writes by hand to stand for a later start.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstOpen"));
    }

    [Fact]
    public void TheFirstOpenFlagInPlayerPrefsMakesALaterStartNoFirstPlay()
    {
        string dir = GameRun.NewDataDir();
        Directory.CreateDirectory(dir);
        // The prefs file is written into the data folder before the run, and passing that folder
        // to AtLevel keeps it.
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), new JObject { ["FirstOpen"] = 1 }.ToString());
        using var run = GameRun.AtLevel(1, dataDir: dir);
        run.ToLevel();

        Assert.True(FB.IsInitialized);
        // FB still starts, but the only event logged is LEVEL_STARTED: no launch funnel, no
        // cutscene steps and no session timer.
        Assert.Equal(new[] { "LEVEL_STARTED" }, FB.LoggedEvents.Select(e => e.Name));
    }
}
