// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture: pixels as data, real PNG/JPEG bytes.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        // Pixels are stored only once one is set; until then every pixel is the fill colour.
        Color[] pixels;
        internal Color fill = Color.white;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels == null) return fill;
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (pixels == null) pixels = Array.ConvertAll(new Color[width * height], _ => fill);
            pixels[y * width + x] = color;
        }

        public void Apply() { }

        // An 8-bit RGBA PNG of the pixels (rows top to bottom, as PNG wants).
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            var row = new byte[1 + width * 4];
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, y);
                    row[1 + x * 4] = ToByte(c.r);
                    row[2 + x * 4] = ToByte(c.g);
                    row[3 + x * 4] = ToByte(c.b);
                    row[4 + x * 4] = ToByte(c.a);
                }
                raw.Write(row, 0, row.Length);
            }
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Fastest, true))
                z.Write(raw.GetBuffer(), 0, (int)raw.Length);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            PutInt(ihdr, 0, width);
            PutInt(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            PngChunk(png, "IHDR", ihdr);
            PngChunk(png, "IDAT", zipped.ToArray());
            PngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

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

        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void PngChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head[4..]) crc = Crc(crc, b);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            PutInt(tail, 0, (int)~crc);
            s.Write(head);
            s.Write(data);
            s.Write(tail);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
