using System;

/// <summary>
/// One countdown of TimeManager. Interval listeners get the remaining seconds every tickInterval
/// and once more, with 0, when the time is up; the counter then stops.
/// </summary>
public class TimeCounter
{
    private float _remainTime;
    private float _tickInterval;
    private float _sinceLastTick;
    private bool _isRunning;
    private Action<float> _onInterval;

    public TimeCounter(float duration, float tickInterval)
    {
        _remainTime = duration;
        _tickInterval = tickInterval;
        _isRunning = true;
    }

    public float RemainTime { get { return _remainTime; } }

    public void AddIntervalListener(Action<float> listener)
    {
        _onInterval += listener;
    }

    public void RemoveIntervalListener(Action<float> listener)
    {
        _onInterval -= listener;
    }

    public void Start()
    {
        _isRunning = true;
    }

    public void Pause()
    {
        _isRunning = false;
    }

    /// <summary>
    /// Sets the remaining time and starts a new tick interval. 0 or less ends the countdown now.
    /// </summary>
    public void Refresh(float time)
    {
        _remainTime = time;
        _sinceLastTick = 0;
        if (time <= 0)
            Finish();
    }

    public void Update(float deltaTime)
    {
        if (!_isRunning)
            return;

        _remainTime -= deltaTime;
        // The margin absorbs float drift, so a timer ends on the frame its duration is reached.
        if (_remainTime <= 0.0001f)
        {
            Finish();
            return;
        }

        _sinceLastTick += deltaTime;
        if (_sinceLastTick >= _tickInterval)
        {
            _sinceLastTick -= _tickInterval;
            Notify();
        }
    }

    // Stops before notifying, so a listener may restart the counter.
    private void Finish()
    {
        _remainTime = 0;
        _sinceLastTick = 0;
        _isRunning = false;
        Notify();
    }

    private void Notify()
    {
        if (_onInterval != null)
            _onInterval(_remainTime);
    }
}
