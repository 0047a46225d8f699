// Stand-in for UnityEngine's GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfField = true;
        internal bool prefabRoot, inPrefab, listed, dying;
        internal int sceneId;

        // Raised when the object is destroyed (after OnDisable/OnDestroy of its scripts).
        public event Action Destroyed;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, false)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool prefab)
        {
            this.name = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            prefabRoot = inPrefab = prefab;
            Engine.Register(this);
        }

        // A template kept outside every scene: it and everything under it never run; Instantiate makes live clones.
        public static GameObject CreatePrefab(string name) => new GameObject(name, false, true);

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !inPrefab && ActiveChain;
        internal bool ActiveChain => activeSelfField && (tr.parentT == null || tr.parentT.go.ActiveChain);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Engine.SyncTree(this);
        }

        internal void RaiseDestroyed()
        {
            Action d = Destroyed;
            Destroyed = null;
            if (d == null) return;
            foreach (Action a in d.GetInvocationList())
            {
                try { ((Action)a)(); }
                catch (Exception e) { Debug.ReportException(e, this); }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(tr is RectTransform) ? tr.ReplaceWithRect() : tr;
            // Only the first type of each RequireComponent is added here, whereas Unity's
            // attribute can name up to three types (m_Type0 to m_Type2) and adds every missing
            // one.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Cloner.FillDefaults(c, 0);
            if (c is MonoBehaviour b) Engine.Sync(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        // Depth first from this object; inactive objects only when asked.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !g.ActiveChain) return;
            foreach (Component c in g.components)
            {
                if (c is T t) list.Add(t);
                if (firstOnly && list.Count > 0) return;
            }
            foreach (Transform child in g.tr.children.ToArray())
            {
                Collect(child.go, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>()
        {
            // Every ancestor is searched whatever its activity, unlike Unity's
            // GetComponentInParent without includeInactive, which skips inactive GameObjects.
            for (Transform t = tr; t != null; t = t.parentT)
            {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // An active object by name; "a/b" walks from the root object a.
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.live)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (path.Length == 1)
                {
                    if (go.name == name) return go;
                }
                else if (go.tr.parentT == null && go.name == path[0])
                {
                    Transform t = go.tr.Find(string.Join("/", path, 1, path.Length - 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
            }
            return null;
        }
    }
}
