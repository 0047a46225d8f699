/*
 * Drives the game through GameRun with scripted clicks and waits, checking the active scene's name
 * and the screen text each step returns. The tests cover reaching the lobby from the title screen,
 * doing so with no server, and confirming that a scene switch without a callback does not reuse
 * the callback of an earlier switch.
 */
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartButtonLeadsFromInitToLobbyShowingTheUsersLevel()
    {
        using var run = new GameRun();
        string title = run.Do("wait 3");
        Assert.Contains("button StartButton", title);

        string lobby = run.Do("click StartButton", "wait 2");
        Assert.Equal("_2_Lobby", SceneManager.GetActiveScene().name);
        Assert.Contains("PlayLevelNo: " + DataManager.UserInfo.GetCurrentGameLevel(), lobby);
        // The recorded requests are joined with newlines, so Contains searches all of them at once
        // for the login call.
        Assert.Contains("POST /auth/login", string.Join("\n", run.Server.Received));
    }

    [Fact]
    public void WithoutTheServerTheLoginStillReachesTheLobby()
    {
        using var run = new GameRun(withServer: false);
        run.ToLobby();
        Assert.Equal("_2_Lobby", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ASceneSwitchWithoutACallbackDoesNotCallTheOneOfAnEarlierSwitch()
    {
        using var run = new GameRun();
        run.ToLobby();
        int calls = 0;
        // Each progress report of this switch increments calls, so a nonzero count shows the
        // callback ran.
        NorlaNex.SceneController.SwitchScene(EnumSceneNames._1_Login, progress => calls++);
        run.Do("wait 3");
        Assert.Equal("_1_Login", SceneManager.GetActiveScene().name);
        Assert.NotEqual(0, calls);

        // The start button's switch supplies no callback, so any count above zero would mean the
        // callback from the login switch was kept and called again.
        calls = 0;
        run.Do("click StartButton", "wait 2");
        Assert.Equal("_2_Lobby", SceneManager.GetActiveScene().name);
        Assert.Equal(0, calls);
    }
}
