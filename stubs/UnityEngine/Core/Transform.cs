// Stand-in for UnityEngine's Transform, RectTransform and RectTransformUtility: a real local/world hierarchy (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal Quaternion localRot = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 localScl = new Vector3(1f, 1f, 1f);
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales multiply axis by axis up the chain without regard to rotation. Under a rotated
        /// parent with non-uniform scale this differs from Unity's lossyScale, which accounts for
        /// the rotation.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        // Local point of this transform to world: parent chain of translate * rotate * scale.
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (Transform t = p; t != null; t = t.parentT)
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of its own descendant.");
                    return;
                }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentT != null)
            {
                if (p == null) go.sceneId = root.go.sceneId;
                parentT.children.Remove(this);
            }
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                localRot = p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
                Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                position = wp;
            }
            Engine.Reparented(go);
        }

        // By name among direct children; "a/b" descends a path.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }

        // AddComponent<RectTransform>() on a plain object: the RectTransform takes the Transform's place.
        internal RectTransform ReplaceWithRect()
        {
            var rt = new RectTransform { go = go, localPos = localPos, localRot = localRot, localScl = localScl, parentT = parentT };
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = rt;
            rt.children.AddRange(children);
            foreach (Transform c in children) c.parentT = rt;
            children.Clear();
            go.components[0] = rt;
            go.tr = rt;
            destroyed = true;
            return rt;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // The size is the parent's rect share between the anchors plus sizeDelta; the pivot sits at 0,0.
        public Rect rect
        {
            get
            {
                float w = sizeDelta.x, h = sizeDelta.y;
                if (parentT is RectTransform p)
                {
                    Rect pr = p.rect;
                    w += pr.width * (anchorMax.x - anchorMin.x);
                    h += pr.height * (anchorMax.y - anchorMin.y);
                }
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        // The pivot's position relative to the anchor reference point in the parent's rect.
        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference(); return new Vector2(localPos.x - r.x, localPos.y - r.y); }
            set { Vector2 r = AnchorReference(); localPos = new Vector3(r.x + value.x, r.y + value.y, localPos.z); }
        }

        Vector2 AnchorReference()
        {
            if (!(parentT is RectTransform p)) return new Vector2(0f, 0f);
            Rect pr = p.rect;
            float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
            float ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }
    }

    public static class RectTransformUtility
    {
        // Screen point to the rect's local space: straight through for an overlay canvas (cam null), else via the camera.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var sp = new Vector3(screenPoint.x, screenPoint.y, 0f);
            // With a camera, this takes the point that cam.ScreenToWorldPoint gives at depth 0.
            // Unity instead intersects the screen ray with the rectangle's plane, so the two can
            // differ under a perspective camera.
            Vector3 local = rect.InverseTransformPoint(cam == null ? sp : cam.ScreenToWorldPoint(sp));
            localPoint = new Vector2(local.x, local.y);
            // Always true here; Unity returns false when the screen ray does not meet the
            // rectangle's plane.
            return true;
        }
    }
}
