// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, TextureFormat and Sprite: pixel buffers held in memory.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        // A placeholder texture (loaded without a file) is 100x100 and white.
        Texture2D() : this(100, 100, TextureFormat.RGBA32, false) { for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = Color.white; }

        /// <summary>
        /// The format and mipmap arguments are ignored: every texture here holds one Color per
        /// pixel and no mip levels, where Unity stores pixels in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        // Pixels are kept row by row from the bottom-left, as Unity's GetPixels returns them.
        public Color[] GetPixels() => (Color[])m_pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_pixels.Length) throw new ArgumentException("SetPixels: array size does not match the texture");
            colors.CopyTo(m_pixels, 0);
        }

        /// <summary>
        /// Out-of-range coordinates always clamp to the edge here, whereas Unity clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && x < width && y >= 0 && y < height) m_pixels[y * width + x] = c;
        }

        // Nothing is uploaded: the pixels are already where they are read from.
        public void Apply() { }

        // Nothing is drawn here, so the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        // 8-bit RGBA PNG, rows top to bottom.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.AsSpan(4).ToArray().Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(tail, ~crc);
            s.Write(tail);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped, while Unity's RenderTexture keeps it as its depth
        /// buffer's bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        Texture2D m_texture;
        Rect m_rect = new Rect(0, 0, 100, 100);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        float m_pixelsPerUnit = 100f;

        Sprite() { }

        // A placeholder sprite (loaded without a file) gets a blank texture of its size.
        public Texture2D texture => m_texture ?? (m_texture = new Texture2D((int)m_rect.width, (int)m_rect.height, TextureFormat.RGBA32, false) { name = name });
        public Rect rect => m_rect;

        // Local bounds in world units around the pivot.
        internal Bounds LocalBounds
        {
            get
            {
                var size = new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0f);
                var center = new Vector3((0.5f - m_pivot.x) * size.x, (0.5f - m_pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_texture = texture, m_rect = rect, m_pivot = pivot, m_pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }
}
