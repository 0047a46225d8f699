// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture: one fill colour, real JPEG bytes.
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        // Every pixel is the fill colour.
        internal Color fill = Color.white;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Color GetPixel(int x, int y) => fill;

        // A baseline greyscale JPEG of the texture's size, every pixel mid grey: each 8x8 block is
        // coded as "DC unchanged, end of block" with one-symbol Huffman tables.
        public byte[] EncodeToJPG(int quality = 75)
        {
            var jpg = new MemoryStream();
            jpg.Write(new byte[] { 0xFF, 0xD8 });
            jpg.Write(new byte[] { 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            jpg.Write(new byte[] { 0xFF, 0xDB, 0, 67, 0 });
            for (int i = 0; i < 64; i++) jpg.WriteByte(1);
            jpg.Write(new byte[] { 0xFF, 0xC0, 0, 11, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0 });
            foreach (byte tableClass in new byte[] { 0x00, 0x10 })
            {
                jpg.Write(new byte[] { 0xFF, 0xC4, 0, 20, tableClass, 1 });
                jpg.Write(new byte[15]);
                jpg.WriteByte(0);
            }
            jpg.Write(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0 });
            long bits = 2L * ((width + 7) / 8) * ((height + 7) / 8);
            jpg.Write(new byte[bits / 8]);
            if (bits % 8 != 0) jpg.WriteByte((byte)(0xFF >> (int)(bits % 8)));
            jpg.Write(new byte[] { 0xFF, 0xD9 });
            return jpg.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
    }
}
