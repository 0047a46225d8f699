// Stand-in for UnityEngine's renderers, materials and canvases: what the game sets is kept as data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public static class Graphics
    {
        // Nothing is drawn here, so there are no pixels to copy.
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public struct SortingLayer
    {
        public int id;
        public string name;
    }

    // Component data lives in public fields, so Instantiate copies it like any serialized field.
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public float scaleFactor = 1f;
    }

    // The game's own raycast filters implement this; nothing here raycasts the UI.
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class ScreenCapture
    {
        // Nothing is drawn, so the capture is a black screen of Screen size.
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height) { fill = Color.black };
    }

    public static class GUI
    {
        // The immediate-mode buttons drawn this frame (OnGUI); one is pressed when the player names it.
        public static readonly List<string> Drawn = new List<string>();
        public static string Pressed;

        public static bool Button(Rect position, string text)
        {
            Drawn.Add(text);
            if (text != Pressed) return false;
            Pressed = null;
            return true;
        }
    }
}
