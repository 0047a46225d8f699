/*
 * Simple popup that runs an optional OnPopupClosedAction after the base close handling, and logs
 * any exception that action throws instead of letting it escape.
 */
using NorlaNex.Popup;
using System;

public class DefaultPopup : SimplePopup
{
    public Action OnPopupClosedAction;

    public override void OnPopupClosed()
    {
        base.OnPopupClosed();

        try
        {
            OnPopupClosedAction?.Invoke();
        }
        catch (System.Exception ex)
        {
            myLog.LogError("Error OnPopupClosed : {0}", ex.Message);
        }
    }
}
