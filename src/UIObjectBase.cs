/*
 * Base for UI objects that open and close; Awake is empty and overridable.
 */
using NorlaNex;
using UnityEngine;

public abstract class UIObjectBase : UIObject
{
     protected TLog myLog;

    public abstract void UIOpen();
    public abstract void UIClose();

    public virtual void Awake()
    {
    }
}
