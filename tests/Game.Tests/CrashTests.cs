/*
 * Checks that CrashManager writes what the game logs as errors and exceptions into Log/error.txt
 * under temporaryCachePath. That includes a line with the device and the Unity version, while
 * plain logs and warnings stay out. The second test calls the unhandled-exception handler
 * directly. It then grows error.txt in place next to an earlier error.txt.max0 and checks that a
 * new error still lands in error.txt while the older file keeps its text.
 */
using System;
using System.IO;
using System.Reflection;
using NorlaNex;
using UnityEngine;
using Xunit;

// Issue 10, crash log: CrashManager writes the errors and exceptions that the game logs to Log/error.txt through Filelogger.
public class CrashTests
{
    [Fact]
    public void ErrorsAndExceptionsTheGameLogsGoToTheErrorFile()
    {
        using var run = new GameRun();
        run.ToLobby();
        Debug.Log("crash test: a plain log");
        Debug.LogWarning("crash test: a warning");
        Debug.LogError("crash test: an error");
        // The exception is thrown inside an action run by the frame loop, and the short wait lets
        // the loop run it before the file is read.
        Engine.Post(() => throw new InvalidOperationException("crash test: an exception"));
        run.Do("wait 0.1");

        string log = File.ReadAllText(Path.Combine(Application.temporaryCachePath, "Log", "error.txt"));
        Assert.Contains(" crash test: an error\n", log);
        Assert.Contains(" InvalidOperationException: crash test: an exception\n", log);
        Assert.Contains("StandIn Phone standin Handheld " + SystemInfo.deviceUniqueIdentifier, log);
        Assert.Contains(", Unity Version " + Application.unityVersion, log);
        // Plain logs and warnings are logged in the same frame as the error but must not be
        // written.
        Assert.DoesNotContain("a plain log", log);
        Assert.DoesNotContain("a warning", log);
    }

    [Fact]
    public void AnUnhandledExceptionOfAnyKindAndAnErrorAfterAFullFileLeftBesideAnEarlierOneAreWritten()
    {
        using var run = new GameRun();
        run.ToLobby();
        string dir = Path.Combine(Application.temporaryCachePath, "Log");
        // A truly unhandled exception would end the test process, so the non-public handler is
        // invoked through reflection with a null sender and a terminating event.
        typeof(CrashManager).GetMethod("onUncaughtExceptionHandler", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(UnityEngine.Object.FindObjectOfType<CrashManager>(), new object[] { null, new UnhandledExceptionEventArgs(new NullReferenceException(), true) });
        Assert.Contains("System.NullReferenceException", File.ReadAllText(Path.Combine(dir, "error.txt")));

        // A file set aside by an earlier run, and the error file full again.
        File.WriteAllText(Path.Combine(dir, "error.txt.max0"), "earlier run");
        using (FileStream full = File.OpenWrite(Path.Combine(dir, "error.txt"))) full.SetLength(20480001L);
        Debug.LogError("crash test: after a full file");
        Assert.Contains(" crash test: after a full file\n", File.ReadAllText(Path.Combine(dir, "error.txt")));
        // The file set aside earlier must keep its text, so handling the full error file does not
        // overwrite error.txt.max0.
        Assert.Equal("earlier run", File.ReadAllText(Path.Combine(dir, "error.txt.max0")));
    }
}
