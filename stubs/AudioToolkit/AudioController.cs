// Stand-in for ClockStone's AudioController: nothing is heard; it records what it is asked to play.
using System.Collections.Generic;

public static class AudioController
{
    // Every Play and PlayMusic request, in order.
    public static readonly List<string> Played = new List<string>();
    // Sounds started with Play and not stopped since (lengths are unknown here).
    public static readonly HashSet<string> Playing = new HashSet<string>();
    public static readonly Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>();
    public static string CurrentMusic { get; private set; }
    public static bool MusicEnabled { get; private set; } = true;

    public static void Play(string audioID)
    {
        Played.Add(audioID);
        Playing.Add(audioID);
    }

    public static void Stop(string audioID)
    {
        Playing.Remove(audioID);
    }

    // While music is disabled the request is recorded but nothing plays.
    public static void PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        Played.Add(audioID);
        CurrentMusic = MusicEnabled ? audioID : null;
    }

    public static void StopMusic(float fadeOut)
    {
        CurrentMusic = null;
    }

    public static void EnableMusic(bool enabled)
    {
        MusicEnabled = enabled;
        if (!enabled)
            CurrentMusic = null;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        CategoryVolumes[name] = volume;
    }

    public static bool IsPlaying(string audioID)
    {
        return audioID == CurrentMusic || Playing.Contains(audioID);
    }

    public static void StopAll()
    {
        Playing.Clear();
        CurrentMusic = null;
    }

    public static void Reset()
    {
        Played.Clear();
        Playing.Clear();
        CategoryVolumes.Clear();
        CurrentMusic = null;
        MusicEnabled = true;
    }
}
