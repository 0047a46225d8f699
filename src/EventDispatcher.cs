/*
 * Gives each component its own table that maps an event-type string to one multicast delegate.
 * Adding skips a listener already registered for that type. Removing deletes the key once the last
 * listener is gone. Dispatching calls every listener for the type and passes the type name.
 * Subclasses call DispatchEvent to tell listeners that a step has finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventDispatcher : MonoBehaviour
{
    #region Static EventTypes
    public static string COMPLETE = "complete";
    public static string SELECT = "select";
    #endregion

    //the delegate
    public delegate void ListenerDelegate(string type);

    /// <summary>
    /// Each dispatcher has its own table: its listeners hear only what it dispatches.
    /// </summary>
    private readonly Dictionary<string, ListenerDelegate> _listeners = new Dictionary<string, ListenerDelegate>();
    public GameObject currentTarget;

    public void DispatchEvent(string type)
    {
        // Set before the lookup, so currentTarget names this object even when no listener hears
        // the event.
        currentTarget = gameObject;

        if (!_listeners.ContainsKey(type))
        {
            return;
        }
        _listeners[type](type);
    }

    public bool HasEventListener(string type)
    {
        return _listeners.ContainsKey(type);
    }

    public void AddEventListener(string type, ListenerDelegate listener)
    {
        if (_listeners.ContainsKey(type))
        {
            var tempListeners = _listeners[type].GetInvocationList();
            for (int i = 0, l = tempListeners.Length; i < l; i++)
            {
                // Delegate equality compares target and method, so the same handler registered
                // twice for one type is ignored.
                if (listener == tempListeners[i] as ListenerDelegate)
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

    public void RemoveEventListener(string type, ListenerDelegate listener)
    {
        if (!_listeners.ContainsKey(type))
        {
            return;
        }
        var tempListeners = _listeners[type].GetInvocationList();
        for (int i = 0, l = tempListeners.Length; i < l; i++)
        {
            if (listener == tempListeners[i] as ListenerDelegate)
            {
                _listeners[type] -= listener;
                break;
            }
        }
        // Once the last listener is removed the entry is null; deleting the key keeps
        // HasEventListener from reporting a type nobody listens to.
        if (_listeners[type] == null) { _listeners.Remove(type); }
    }
}
