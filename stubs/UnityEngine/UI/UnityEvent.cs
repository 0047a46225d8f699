// Stand-in for UnityEngine.Events' UnityEvent: real listeners, both runtime ones and persistent
// (target + method name) ones that a scene or prefab carries and Instantiate copies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> listeners;

        public void AddListener(UnityAction call) { Runtime().Add(call); }

        // What the scene's inspector wiring would be: a parameterless method of a component or
        // object, kept by target and name so that a clone calls its own copy.
        public void AddPersistentListener(UnityAction call)
        {
            if (!(call.Target is Object target))
                throw new ArgumentException("a persistent listener must be a method of a UnityEngine.Object");
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
        }

        // Persistent calls first, then runtime listeners, in the order added. A listener added
        // during the call takes effect from the next Invoke.
        public void Invoke()
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
            {
                if (p.target == null) continue;
                ((UnityAction)Find(p.target.GetType(), p.methodName).CreateDelegate(typeof(UnityAction), p.target))();
            }
            foreach (UnityAction call in Runtime().ToArray())
                call();
        }

        // The most derived parameterless method of that name, private ones of base classes too.
        static MethodInfo Find(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            throw new MissingMethodException(type.Name, name);
        }

        List<UnityAction> Runtime() => listeners ??= new List<UnityAction>();
    }
}
