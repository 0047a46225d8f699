// Stand-in for UnityEngine's Sprite and U2D SpriteAtlas: placeholder art as data only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        // Every placeholder shares one blank, opaque white texture.
        static Texture2D blank;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // pivot is given in 0..1 of the rect, as Unity takes it, and kept in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }

        // A blank 100x100 placeholder, pivot in the centre, named as asked.
        public static Sprite Create(string name)
        {
            if (blank == null) blank = new Texture2D(100, 100) { name = "blank" };
            Sprite s = Create(blank, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite s))
                sprites[name] = s = Sprite.Create(name);
            return s;
        }
    }
}
