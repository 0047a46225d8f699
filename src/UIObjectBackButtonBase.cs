/*
 * Ties UIOpen and UIClose to the back button: opening registers UIClose as the back action, and
 * closing removes it.
 */
using System;

public abstract class UIObjectBackButtonBase : UIObjectBase
{
    public abstract Action onCloseEvent
    {
        get;
    }
      
    public override void UIOpen()
    {
        this.RegisterCloseButtonEvent(this.UIClose);
    }

    public override void UIClose()
    {
        this.RemoveCloseButtonEvent();
    }
}
