/*
 * Popup showing a settable error text. On close it runs the base handling, then an optional
 * OnPopupClosedAction, and logs any exception that callback throws instead of letting it escape.
 */
using NorlaNex.Popup;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopup : SimplePopup
{
    public Action OnPopupClosedAction;
    public Text errorMessage;

    public override void OnPopupClosed()
    {
        base.OnPopupClosed();

        try
        {
            OnPopupClosedAction?.Invoke();
        }
        catch(System.Exception ex)
        {
            myLog.LogError("Error OnPopupClosed : {0}", ex.Message);
        }
    }

    public void SetErrorMessage(string message)
    {
        errorMessage.text = message;
    }
}
