/*
 * String-keyed event hub: each signal's listeners are joined into one multicast delegate in a
 * static dictionary, and Notify calls it with the data. Each T has its own table, so listeners
 * added with one T are never reached through another.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// String-keyed signals carrying a T. One listener table per T.
/// </summary>
public static class SignalManager<T>
{
    private static readonly Dictionary<string, Action<T>> _listeners = new Dictionary<string, Action<T>>();

    public static void AddListener(string signal, Action<T> listener)
    {
        Action<T> current;
        // For a new signal current stays null, and null plus a delegate is just that delegate.
        _listeners.TryGetValue(signal, out current);
        _listeners[signal] = current + listener;
    }

    public static void RemoveListener(string signal, Action<T> listener)
    {
        Action<T> current;
        if (!_listeners.TryGetValue(signal, out current))
            return;
        current -= listener;
        if (current == null)
            _listeners.Remove(signal);
        else
            _listeners[signal] = current;
    }

    public static void RemoveAllListener(string signal)
    {
        _listeners.Remove(signal);
    }

    public static void Notify(string signal, T data)
    {
        Action<T> current;
        if (_listeners.TryGetValue(signal, out current) && current != null)
            current(data);
    }
}
