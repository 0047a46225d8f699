// Stand-in for Unity's serializer as Instantiate and JsonUtility use it: which fields count, deep copies, default values (engine not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> cloneFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, FieldInfo[]> jsonFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> engineBases = new HashSet<Type>
        {
            typeof(object), typeof(ValueType), typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour),
            typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform),
        };

        // Unity's rules: public or [SerializeField], not static/readonly/const/[NonSerialized], of a serializable
        // type; base classes first. JSON leaves out UnityEngine.Object references.
        internal static FieldInfo[] Fields(Type type, bool json) =>
            (json ? jsonFields : cloneFields).GetOrAdd(type, t =>
            {
                var chain = new List<Type>();
                for (Type k = t; k != null && !engineBases.Contains(k); k = k.BaseType) chain.Insert(0, k);
                var list = new List<FieldInfo>();
                foreach (Type k in chain)
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && Serializable(f.FieldType, json, false))
                            list.Add(f);
                return list.ToArray();
            });

        static bool Serializable(Type t, bool json, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return !json;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), json, true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !element && Serializable(t.GetGenericArguments()[0], json, true);
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
            string ns = t.Namespace ?? "";
            if (ns.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || ns.StartsWith("UnityEngine");
        }

        static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        // Unity never leaves a serialized string, array, list or plain class null: "" / empty / a new instance.
        internal static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            // Nested defaults stop once depth passes 7 here, which is a lower cutoff than Unity's
            // serialization depth limit of 10.
            if (t.IsValueType || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || depth > 7) return null;
            object o = New(t);
            FillDefaults(o, depth + 1);
            return o;
        }

        internal static void FillDefaults(object o, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType(), false))
            {
                Type ft = f.FieldType;
                if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft)) continue;
                object v = f.GetValue(o);
                if (v == null)
                {
                    v = DefaultFor(ft, depth);
                    if (v != null) f.SetValue(o, v);
                }
                else if (!(v is string) && !(v is IList))
                    FillDefaults(v, depth + 1);
            }
        }

        // Serialized values: Object references inside the copied hierarchy point at the clones, others stay;
        // arrays, lists and plain classes are copied.
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            // A plain class object reached twice maps to the one copy made first, so shared
            // references stay shared in the clone. Unity's serializer stores custom classes by
            // value, so each reference would get its own copy there.
            if (!t.IsValueType && map.TryGetValue(v, out object seen)) return seen;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in list) nl.Add(Copy(e, map));
                return nl;
            }
            object n = t.IsValueType ? v : New(t);
            if (!t.IsValueType) map[v] = n;
            CopyFields(v, n, map);
            return n;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), false))
                f.SetValue(to, Copy(f.GetValue(from), map));
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var asset = (Object)New(original.GetType());
                map[original] = asset;
                CopyFields(original, asset, map);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject root;
            Engine.building++;
            try
            {
                var pairs = new List<(Component, Component)>();
                root = CloneObject(src, map, pairs);
                foreach (var (from, to) in pairs)
                {
                    CopyFields(from, to, map);
                    FillDefaults(to, 0);
                }
                root.name = src.name + "(Clone)";
                Transform rt = root.tr;
                if (parent == null || worldStays)
                {
                    rt.localPos = src.tr.position;
                    rt.localRot = src.tr.rotation;
                }
                if (parent != null) rt.SetParent(parent, worldStays);
                if (position.HasValue)
                {
                    rt.position = position.Value;
                    rt.rotation = rotation.Value;
                }
            }
            finally { Engine.building--; }
            Engine.SyncTree(root);
            return original is Component c ? (Object)map[c] : root;
        }

        // The object, its components (fresh instances of the same types) and its children, unparented.
        static GameObject CloneObject(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name, s.tr is RectTransform, false) { tag = s.tag, layer = s.layer };
            g.activeSelfField = s.activeSelfField;
            map[s] = g;
            map[s.tr] = g.tr;
            g.tr.localPos = s.tr.localPos;
            g.tr.localRot = s.tr.localRot;
            g.tr.localScl = s.tr.localScl;
            if (s.tr is RectTransform sr && g.tr is RectTransform gr)
            {
                gr.anchorMin = sr.anchorMin;
                gr.anchorMax = sr.anchorMax;
                gr.pivot = sr.pivot;
                gr.sizeDelta = sr.sizeDelta;
            }
            for (int i = 1; i < s.components.Count; i++)
            {
                Component sc = s.components[i];
                var gc = (Component)New(sc.GetType());
                gc.go = g;
                g.components.Add(gc);
                map[sc] = gc;
                pairs.Add((sc, gc));
                if (sc is Behaviour sb) ((Behaviour)gc).enabledField = sb.enabledField;
            }
            foreach (Transform child in s.tr.children)
            {
                GameObject cg = CloneObject(child.go, map, pairs);
                cg.tr.parentT = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }
    }
}
