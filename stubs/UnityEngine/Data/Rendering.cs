// Stand-in for UnityEngine's renderers, materials and canvases: what the game sets is kept as data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public struct SortingLayer
    {
    }

    // Component data lives in public fields, so Instantiate copies it like any serialized field.
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class SpriteMask : Renderer
    {
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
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
