/*
 * Works like EventDispatcher's per-component listener table, but each dispatch also hands
 * listeners a payload of type T; duplicates are skipped on add and empty entries are removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventDispatcherGeneric<T> : MonoBehaviour
{
    //the delegate
    public delegate void ListenerDelegate<K>(string type, K eventObject);

    private readonly Dictionary<string, ListenerDelegate<T>> _listeners = new Dictionary<string, ListenerDelegate<T>>();

    /// <summary>
    /// When no payload is given, listeners receive default(T), for example null when T is a
    /// reference type.
    /// </summary>
    public void DispatchEvent(string type, T eventObject = default)
    {
        if (!_listeners.ContainsKey(type))
        {
            return;
        }
        _listeners[type](type, eventObject);
    }

    public bool HasEventListener(string type)
    {
        return _listeners.ContainsKey(type);
    }

    public void AddEventListener(string type, ListenerDelegate<T> listener)
    {
        if (_listeners.ContainsKey(type))
        {
            var tempListeners = _listeners[type].GetInvocationList();
            for (int i = 0, l = tempListeners.Length; i < l; i++)
            {
                // Keeps each handler at most once per type, so one dispatch never calls it twice.
                if (listener == tempListeners[i] as ListenerDelegate<T>)
                {
                    return;
                }
            }

            _listeners[type] += listener;
        }
        else
        {
            _listeners.Add(type, listener);
        }
    }

    public void RemoveEventListener(string type, ListenerDelegate<T> listener)
    {
        if (!_listeners.ContainsKey(type))
        {
            return;
        }
        var tempListeners = _listeners[type].GetInvocationList();
        for (int i = 0, l = tempListeners.Length; i < l; i++)
        {
            if (listener == tempListeners[i] as ListenerDelegate<T>)
            {
                _listeners[type] -= listener;
                break;
            }
        }
        // Drops the key when its delegate becomes null, so HasEventListener returns false for a
        // type with no listeners left.
        if (_listeners[type] == null) { _listeners.Remove(type); }
    }
}
