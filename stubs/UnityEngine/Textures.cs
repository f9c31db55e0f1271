// Stand-in for the Unity engine's textures, render textures, Graphics.Blit, PNG encoding and TextAsset: pixels kept in memory, nothing rendered.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        Color32[] pixels;

        internal Texture(int width, int height) { this.width = width; this.height = height; }

        public int width { get; private set; }
        public int height { get; private set; }

        // Row 0 is the bottom row, as in the engine. Blank (all zero) until written.
        internal Color32[] Pixels
        {
            get { return pixels ?? (pixels = new Color32[width * height]); }
            set { pixels = value; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored and no mipmap levels are kept, whereas Unity allocates
        /// a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != width * height)
                throw new ArgumentException("Array size must be at least width*height");
            Pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// Does nothing in this stub, because GetPixels32 and EncodeToPNG read the in-memory pixels
        /// directly; Unity's Apply uploads those pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Copies the source rectangle of RenderTexture.active (blank when none) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active;
            Color32[] dst = Pixels;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height)
                        continue;
                    bool inside = from != null && sx >= 0 && sy >= 0 && sx < from.width && sy < from.height;
                    dst[dy * width + dx] = inside ? from.Pixels[sy * from.width + sx] : new Color32(0, 0, 0, 255);
                }
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// depth is ignored and no depth buffer is made, unlike Unity.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        // Nothing is held on a GPU here.
        public void Release() { }

        public static RenderTexture active { get; set; }
    }

    public static class Graphics
    {
        // Copies the pixels, scaled to the destination's size by nearest neighbour.
        public static void Blit(Texture source, RenderTexture dest)
        {
            // A null source or destination makes this do nothing in this stub, whereas Unity draws
            // to the screen when dest is null.
            if (source == null || dest == null)
                return;
            Color32[] src = source.Pixels, dst = dest.Pixels;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dst[y * dest.width + x] = src[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
        }
    }

    public static class ImageConversion
    {
        // A PNG of the texture's size and pixels: RGB for RGB24 textures, RGBA otherwise; the bottom row of the texture is the last row of the image.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            Color32[] pixels = tex.Pixels;
            var raw = new byte[(tex.width * channels + 1) * tex.height];
            int i = 0;
            for (int y = tex.height - 1; y >= 0; y--)
            {
                raw[i++] = 0; // filter: none
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = pixels[y * tex.width + x];
                    raw[i++] = c.r;
                    raw[i++] = c.g;
                    raw[i++] = c.b;
                    if (alpha)
                        raw[i++] = c.a;
                }
            }

            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
                deflate.Write(raw, 0, raw.Length);
            WriteUInt(zlib, Adler32(raw));

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new MemoryStream();
            WriteUInt(header, (uint)tex.width);
            WriteUInt(header, (uint)tex.height);
            header.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            WriteUInt(s, (uint)data.Length);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            crc = Crc(crc, typeBytes);
            crc = Crc(crc, data);
            WriteUInt(s, crc ^ 0xFFFFFFFF);
        }

        static uint Crc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
    }
}
