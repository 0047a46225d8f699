// Stand-in for UnityEngine's Camera, 2D colliders and Physics2D.Raycast: orthographic mapping and box hit tests (engine not available here).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        [SerializeField] float aspectOverride;

        public float aspect
        {
            get => aspectOverride > 0f ? aspectOverride : (float)Screen.width / Screen.height;
            set => aspectOverride = value;
        }

        // The first active, enabled camera on an object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.live)
                    if (!g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy)
                        foreach (Component c in g.components)
                            if (c is Camera cam && cam.enabledField) return cam;
                return null;
            }
        }

        // world = camera position + (screen - screen centre) * (2 * orthographicSize / Screen.height)
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float k = Screen.height / (2f * orthographicSize);
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) * k + Screen.width / 2f, (w.y - c.y) * k + Screen.height / 2f, w.z - c.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public virtual Bounds bounds => new Bounds(transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)), new Vector3(0f, 0f, 0f));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        // The box scaled by the object's lossy scale, around the offset point.
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                var scaled = new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0f);
                return new Bounds(transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)), scaled);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector2 point { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // The game casts with a zero direction: the first active, enabled box (in creation order) whose bounds hold the origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (GameObject g in Engine.live)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    if (!(c is BoxCollider2D box) || !box.enabledField) continue;
                    Bounds b = box.bounds;
                    Vector3 min = b.min, max = b.max;
                    if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y)
                        return new RaycastHit2D { collider = box, point = origin };
                }
            }
            return default;
        }
    }
}
