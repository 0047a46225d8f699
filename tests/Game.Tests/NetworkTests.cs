/*
 * Checks the requests the game sends through NetworkClient and what it does with the answers. The
 * local server records each request as "METHOD path body", and Paths and Last split those lines to
 * compare the order of paths and the fields of a body. Tests cover a full session's message order,
 * a refused login that keeps cached data, messages kept in offlineData.dat while the server is
 * stopped and sent later, and the level download into the level cache. The xUnit output helper
 * prints the recorded requests.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorlaNex.Network;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Issue 10, server messages and the level download: NetworkClient to the server stand-in, each answer to its Net_* handler.
public class NetworkTests
{
    readonly ITestOutputHelper output;

    public NetworkTests(ITestOutputHelper output)
    {
        this.output = output;
    }

    /// <summary>
    /// The second space-separated field of each recorded line is the path.
    /// </summary>
    static string[] Paths(GameRun run) => run.Server.Received.Select(r => r.Split(' ')[1]).ToArray();

    /// <summary>
    /// Splitting into at most three parts keeps a JSON body with spaces whole; Last throws if no
    /// request with that path was recorded.
    /// </summary>
    static JObject Last(GameRun run, string path) =>
        JObject.Parse(run.Server.Received.Last(r => r.Split(' ')[1] == path).Split(' ', 3)[2]);

    [Fact]
    public void APlayerSessionSendsEachMessageAndTakesTheServersUser()
    {
        using var run = SaveTests.FirstStartToLobby();
        // The server made user 100001 from the shipped file; its copy replaced the cached one.
        Assert.Equal("100001", DataManager.GetCAUID());
        run.ToLevel();
        SaveTests.PlayLevel(run);
        run.Do("click ContinueButton", "wait 4");
        // /spec lines are the level downloads and are left out of the printout and the order
        // check.
        output.WriteLine(string.Join("\n", run.Server.Received.Where(r => !r.Contains("/spec "))));

        // /episode/move appears twice, once on reaching the lobby and once on returning to it
        // after the level.
        Assert.Equal(new[] { "/auth/version", "/auth/login", "/episode/info", "/episode/move", "/episode/startend", "/episode/save", "/gameplay/end", "/episode/move" },
            Paths(run).Where(p => p != "/spec").ToArray());
        JObject start = Last(run, "/episode/startend");
        // The start message carries episode 1, sub-episode 1 and startOrEnd 0.
        Assert.Equal((1, 1, 0), ((int)start["episodeNo"], (int)start["episodeSubNo"], (int)start["startOrEnd"]));
        // The front door (slot 12 of episode 1-1), first picture, bought.
        Assert.Equal(10011131, (int)Last(run, "/episode/save")["itemID"]);
        JObject end = Last(run, "/gameplay/end");
        Assert.Equal((1, true), ((int)end["gid"], (bool)end["isClear"]));
        // The reported score is the one stored for the last level played.
        Assert.Equal(Singleton<HomeStoryGlobalDataStorage>.Instance.lastLevelLevelScore, (int)end["score"]);
    }

    [Fact]
    public void ALoginTheServerRefusesKeepsTheSavedUserAndEpisodes()
    {
        // The saved user has ca_uid local1 and 4321 coins; the server refuses that login.
        using var run = GameRun.AtLevel(3, user => user["myInfo"]["coin"] = 4321);
        Assert.Equal("local1", (string)Last(run, "/auth/login")["ca_uid"]);
        // The refused login leaves the cached ID, coins and level in place.
        Assert.Equal(("local1", 4321, 3), (DataManager.GetCAUID(), DataManager.UserInfo.myInfo.coin, DataManager.UserInfo.GetCurrentGameLevel()));
        Assert.Equal(10011, DataManager.EpisodeProgress.currentEpisodeCode);
        Assert.Equal("_2_Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    static string OfflineData(GameRun run)
    {
        // A missing file reads as "", so the Contains checks work before anything has been kept.
        string path = Path.Combine(run.DataDir, "offlineData.dat");
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }

    [Fact]
    public void AMustSendMessageThatCannotReachTheServerIsKeptAndSentAgainOnceItIsBack()
    {
        using var run = new GameRun();
        run.ToLobby();
        NetworkClient client = Singleton<NetworkClient>.Instance;
        int before = run.Server.Received.Count;
        run.Server.Stop();
        bool? answered = null;
        // Net_GamePlayEnd is kept when it cannot be sent, while Net_SwitchEpisode is not.
        NetworkMessageFunctions.Net_GamePlayEnd(1, 500, true, result => answered = result);
        NetworkMessageFunctions.Net_SwitchEpisode(10012);
        run.Do("wait 1");
        // The callback still runs, with false.
        Assert.False(answered);
        Assert.Contains("/gameplay/end", OfflineData(run));
        Assert.DoesNotContain("/episode/move", OfflineData(run));

        run.Server.Resume();
        run.Do("wait 5");
        // Five seconds after the server comes back, nothing has been sent yet.
        Assert.Equal(before, run.Server.Received.Count);
        // Kept messages go again every 10 s, or before the next message.
        run.Do("wait 5");
        // Only the kept message is sent, and afterwards it leaves the offline file and the sync
        // flag is cleared.
        Assert.Equal(new[] { "/gameplay/end" }, Paths(run).Skip(before));
        Assert.False(client.IsSyncingOfflineData);
        Assert.DoesNotContain("/gameplay/end", OfflineData(run));

        run.Server.Stop();
        // This start message is kept while the server is down, and the next message sent after it
        // comes back carries it along first.
        NetworkMessageFunctions.Net_EpisodeStartEnd(1, 2, 0, result => { });
        run.Do("wait 1");
        run.Server.Resume();
        NetworkMessageFunctions.Net_SwitchEpisode(10011);
        run.Do("wait 1");
        Assert.Equal(new[] { "/gameplay/end", "/episode/startend", "/episode/move" }, Paths(run).Skip(before));
        output.WriteLine(string.Join("\n", run.Server.Received.Skip(before)));
    }

    [Fact]
    public void MessagesKeptByAnOfflineRunAreSentBeforeTheNextLoginGoesOn()
    {
        string dir;
        using (var offline = SaveTests.FirstStartToLobby(withServer: false))
        {
            dir = offline.DataDir;
            // wait 0 only reads the screen, which shows the front door saved by the offline first
            // start.
            Assert.Contains("slot Front door: ItemSelected price 10 item 1", offline.Do("wait 0"));
            // Offline, the save was kept in the file instead of being sent.
            Assert.Contains("/episode/save", OfflineData(offline));
        }

        // A sync that cannot reach the server does not hold the login; the messages stay kept.
        using (var stillOffline = new GameRun(withServer: false, dataDir: dir))
        {
            Assert.Contains("button StartButton", stillOffline.Do("wait 3"));
            Assert.Contains("/episode/save", OfflineData(stillOffline));
        }

        using var online = new GameRun(dataDir: dir);
        string title = online.Do("wait 3");
        Assert.Contains("button StartButton", title);
        // The kept messages go out first, then the login starts with /auth/version.
        Assert.Equal(new[] { "/episode/startend", "/episode/save", "/auth/version" }, Paths(online));
        Assert.Equal(10011131, (int)Last(online, "/episode/save")["itemID"]);
        // Once they are sent, no episode messages remain in the offline file.
        Assert.DoesNotContain("/episode", OfflineData(online));
        output.WriteLine(string.Join("\n", online.Server.Received));
    }

    [Fact]
    public void TheLobbyDownloadsTheCurrentLevelIntoTheLevelCache()
    {
        string dir = GameRun.NewDataDir();
        Directory.CreateDirectory(dir);
        JObject shipped = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "cacheLevelData.dat")));
        JObject cached = (JObject)shipped.DeepClone();
        // Levels 1 and 2 get edited move counts in the cache, so it shows which one the download
        // replaced.
        cached["levelDataList"][0]["move"] = 77;
        cached["levelDataList"][1]["move"] = 99;
        File.WriteAllText(Path.Combine(dir, "cacheLevelData.dat"), cached.ToString());

        using var run = GameRun.AtLevel(2, dataDir: dir);
        // The lobby asks the spec endpoint for exactly gid 2 in this JSON form, and only once.
        Assert.Equal("{\"cmd\":\"get_data\",\"id\":0,\"params\":{\"op\":\"select\",\"from\":\"spec_game\",\"where\":{\"gid\":2}}}",
            run.Server.Received.Single(r => r.StartsWith("POST /spec ")).Split(' ', 3)[2]);
        // Level 2 now matches the shipped value while level 1 keeps 77, so only the requested gid
        // was replaced.
        Assert.Equal((int)shipped["levelDataList"][1]["move"], DataManager.LevelData.GetLevelData(2).move);
        Assert.Equal(77, DataManager.LevelData.GetLevelData(1).move);
    }

    [Fact]
    public void AnOfflineLobbyKeepsItsCachedLevelWhenTheDownloadFails()
    {
        var thrown = new System.Collections.Generic.List<string>();
        using var run = new GameRun(withServer: false);
        // The handler is attached after the run is built and records only messages of type
        // Exception.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); };
        run.ToLobby();
        run.Do("wait 1");
        Assert.Equal("_2_Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The failed download logged no exception, and the run is still in the lobby.
        Assert.Empty(thrown);
    }

    [Fact]
    public void TheLevelCacheTakesALevelAtItsGidAndRefusesAGidBeyondTheList()
    {
        using var run = GameRun.AtLevel(1);
        GameLevelDataContainer cache = DataManager.LevelData;
        int count = cache.levelDataList.Count;
        LevelData first = cache.GetLevelData(1);

        cache.UpdateLevelData(new LevelData { gid = 2, move = 42 });
        // The new level 2 takes the place at its gid, and level 1's object is left as it was.
        Assert.Equal(42, cache.GetLevelData(2).move);
        Assert.Same(first, cache.GetLevelData(1));

        // A gid one past the end of the list is still requested from the server.
        UnityEngine.Object.FindObjectOfType<LobbyScene>().LoadGameData(count + 1);
        run.Do("wait 1");
        Assert.Contains("\"gid\":" + (count + 1), run.Server.Received.Last());
        // The answer for that gid adds no entry and changes no existing one.
        Assert.Equal(count, cache.levelDataList.Count);
        Assert.Equal(42, cache.GetLevelData(2).move);
    }
}
