using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Named countdowns (see TimeCounter). They run on the frame loop: the first use makes a persistent
/// object whose Update counts Time.deltaTime; if that object is gone (a new engine run), the old
/// timers are dropped and it is made again.
/// </summary>
public static class TimeManager
{
    private static readonly Dictionary<string, TimeCounter> _counters = new Dictionary<string, TimeCounter>();
    private static readonly List<TimeCounter> _updating = new List<TimeCounter>();
    private static Ticker _ticker;

    private class Ticker : MonoBehaviour
    {
        void Update()
        {
            OnFrameUpdate();
        }
    }

    private static void Hook()
    {
        if (_ticker != null)
            return;
        _counters.Clear();
        _ticker = new GameObject("TimeManager").AddComponent<Ticker>();
        Object.DontDestroyOnLoad(_ticker.gameObject);
    }

    private static void OnFrameUpdate()
    {
        // Listeners may add or remove timers while this runs.
        _updating.Clear();
        _updating.AddRange(_counters.Values);
        float deltaTime = Time.deltaTime;
        foreach (var counter in _updating)
        {
            counter.Update(deltaTime);
        }
    }

    /// <summary>
    /// Starts a countdown of duration seconds, ticking every tickInterval seconds. An existing
    /// timer of that key is replaced.
    /// </summary>
    public static void Add(string key, float duration, float tickInterval)
    {
        Hook();
        Remove(key);
        _counters[key] = new TimeCounter(duration, tickInterval);
    }

    public static void Remove(string key)
    {
        Hook();
        TimeCounter counter;
        if (_counters.TryGetValue(key, out counter))
        {
            counter.Pause();
            _counters.Remove(key);
        }
    }

    public static bool Contain(string key)
    {
        Hook();
        return _counters.ContainsKey(key);
    }

    public static TimeCounter getTimeCounter(string key)
    {
        Hook();
        TimeCounter counter;
        _counters.TryGetValue(key, out counter);
        return counter;
    }

    public static float getRemainTime(string key)
    {
        var counter = getTimeCounter(key);
        return counter == null ? 0f : counter.RemainTime;
    }

    public static void AddTickListener(string key, System.Action<float> listener)
    {
        var counter = getTimeCounter(key);
        if (counter != null)
            counter.AddIntervalListener(listener);
    }

    public static void RemoveTickListener(string key, System.Action<float> listener)
    {
        var counter = getTimeCounter(key);
        if (counter != null)
            counter.RemoveIntervalListener(listener);
    }

    /// <summary>
    /// Sets the remaining time; 0 ends the timer at once (its listeners get 0).
    /// </summary>
    public static void RefreshTime(string key, float time)
    {
        var counter = getTimeCounter(key);
        if (counter != null)
            counter.Refresh(time);
    }

    public static void Start(string key)
    {
        var counter = getTimeCounter(key);
        if (counter != null)
            counter.Start();
    }

    public static void Pause(string key)
    {
        var counter = getTimeCounter(key);
        if (counter != null)
            counter.Pause();
    }

    /// <summary>
    /// Clears sb and writes value with at least two digits ("05").
    /// </summary>
    public static StringBuilder MakeTwoDigit(int value, StringBuilder sb)
    {
        sb.Length = 0;
        if (value >= 0 && value < 10)
            sb.Append('0');
        sb.Append(value);
        return sb;
    }
}
