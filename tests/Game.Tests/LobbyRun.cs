using System;
using System.Reflection;
using System.Text.RegularExpressions;
using NorlaNex.Popup;
using Xunit;

// Lobby steps as a player types them, on a fresh GameRun.
public static class LobbyRun
{
    // A fresh run at the title.
    public static GameRun Fresh(bool withServer = true, string dataDir = null)
    {
        AudioController.Reset();
        return new GameRun(withServer, dataDir);
    }

    public static void Forget() => GameRun.Forget();

    // A new player in the lobby after the prologue and the first-slot tutorial (the front door,
    // item 2): the lobby bars are back and the next three slots are open.
    public static GameRun AfterTutorial()
    {
        GameRun run = Fresh();
        run.ToLobby();
        run.FirstSlot();
        return run;
    }

    public static string FirstSlot(this GameRun run)
    {
        run.Do("click CutsceneNext", "click CutsceneNext", "wait 1");
        return run.Decorate("Front door", 2);
    }

    // Taps the slot's icon, drags the icon onto its drop area, picks the item, confirms and clicks
    // through the slot's cutscene. Returns the screen after the last step (or after a refused drop).
    public static string Decorate(this GameRun run, string slot, int item = 1)
    {
        string screen = run.Do("click " + SlotIcon(run.Player.Screen(), slot));
        screen = run.Do("drag " + DragToDrop(screen));
        if (!screen.Contains("button ConfirmButton"))
            return screen;
        return run.Do("click Item" + item, "click ConfirmButton", "wait 2", "click CutsceneNext", "wait 2");
    }

    // The label of the slot's icon button on the screen, e.g. "SlotIcon#2".
    public static string SlotIcon(string screen, string slot)
    {
        Match m = Regex.Match(screen, "^slot " + Regex.Escape(slot) + @": .*\| (SlotIcon(#\d+)?)", RegexOptions.Multiline);
        Assert.True(m.Success, "no open icon for " + slot + " in:\n" + screen);
        return m.Groups[1].Value;
    }

    // "DragIcon DX DY": the drag that the screen gives for the shown drag icon.
    public static string DragToDrop(string screen)
    {
        Match m = Regex.Match(screen, @"^drag (\S+): drop at (-?\d+) (-?\d+)$", RegexOptions.Multiline);
        Assert.True(m.Success, "no drag icon in:\n" + screen);
        return m.Groups[1].Value + " " + m.Groups[2].Value + " " + m.Groups[3].Value;
    }

    public static string SlotLine(string screen, string slot)
    {
        Match m = Regex.Match(screen, "^slot " + Regex.Escape(slot) + ": .*$", RegexOptions.Multiline);
        return m.Success ? m.Value : null;
    }
}
