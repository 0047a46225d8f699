/*
 * Keeps one close action per object and registers it with the back-button handler, so a back press
 * can run it.
 */
using System;

using UnityEngine;

public class UIObject : MonoBehaviour
{
    Action onCloseEvent;

    public void RegisterCloseButtonEvent(Action onCloseEvent)
    {
        // A null action is only logged; it is still stored and registered.
        if (onCloseEvent == null)
        {
            Debug.LogError("onCloseEvent == null");
        }

        this.onCloseEvent = onCloseEvent;

        BackButtonHandler.Instance.RegisterEvent(onCloseEvent);
    }

    public virtual void RemoveCloseButtonEvent()
    {
        if (this.onCloseEvent != null)
        {
            BackButtonHandler.Instance.RemoveEvent(this.onCloseEvent);
        }
    }
}
