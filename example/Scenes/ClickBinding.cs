// What the inspector's button and event-trigger wiring holds: a target component and a method name
// (with an optional argument), kept as serialized fields so that a clone calls its own component.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public class ClickBinding : MonoBehaviour
    {
        public Component target;
        public string method;
        public string argument;

        public void Click()
        {
            Call(target, method, argument);
        }

        // Calls the named method of the component (any visibility; one parameter gets the argument).
        public static void Call(Component target, string method, string argument)
        {
            if (target == null)
                return;
            // A serialized string is never null: an empty argument means none.
            if (argument == "")
                argument = null;
            MethodInfo m = null;
            for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == method && mi.GetParameters().Length == (argument == null ? 0 : 1))
                    {
                        m = mi;
                        break;
                    }
            if (m == null)
                throw new MissingMethodException(target.GetType().Name, method);
            object[] args = null;
            if (argument != null)
            {
                Type p = m.GetParameters()[0].ParameterType;
                args = new[] { p == typeof(string) ? argument : Convert.ChangeType(argument, p, CultureInfo.InvariantCulture) };
            }
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    // An EventTrigger's BeginDrag / Drag / EndDrag entries; the player raises them for a pointer drag.
    // dropTarget is only for the screen print: where the drag should end.
    public class DragBinding : MonoBehaviour
    {
        public Component target;
        public string beginMethod = "OnDragBegin";
        public string dragMethod = "OnDrag";
        public string endMethod = "OnDragEnd";
        public RectTransform dropTarget;

        public void BeginDrag() { ClickBinding.Call(target, beginMethod, null); }
        public void Drag() { ClickBinding.Call(target, dragMethod, null); }
        public void EndDrag() { ClickBinding.Call(target, endMethod, null); }
    }
}
