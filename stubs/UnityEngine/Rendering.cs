// Stand-in for UnityEngine's rendering types (Unity engine, not served by any registry): Camera (screen <-> world mapping), renderers, meshes, materials, sprites and
// textures hold their state; nothing is drawn. Texture2D keeps real pixels and writes real PNG files.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        /// <summary>
        /// orthographicSize, fieldOfView and nearClipPlane are fixed at Unity's defaults here and
        /// cannot be set, unlike Unity's settable properties.
        /// </summary>
        public float orthographicSize { get; } = 5f;
        public float fieldOfView { get; } = 60f;
        public float nearClipPlane { get; } = 0.3f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        /// <summary>
        /// aspect always follows the full screen and cannot be set; Unity's camera aspect follows
        /// its viewport rect and can be overridden.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged "MainCamera" (or, failing that, the first enabled camera).</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.LiveGameObjects)
                {
                    if (!go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam == null || !cam.enabled) continue;
                    if (go.CompareTag("MainCamera")) return cam;
                    first = first ?? cam;
                }
                // Unity's Camera.main gives null when no enabled camera is tagged MainCamera; this
                // stub instead returns the first enabled camera it found.
                return first;
            }
        }

        // View space: x right, y up, z forward (distance in front of the camera).
        private float HalfHeightAt(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z), hw = hh * aspect;
            var local = new Vector3((position.x * 2 - 1) * hw, (position.y * 2 - 1) * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeightAt(local.z), hw = hh * aspect;
            if (hh == 0) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
                return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            Vector3 p = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, p - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        private Material m_Material;
        /// <summary>
        /// Unity's getter hands back a per-renderer copy of the shared material; here there is no
        /// shared material, and a missing one becomes a new white Material.
        /// </summary>
        public Material material { get => m_Material ?? (m_Material = new Material()); set => m_Material = value; }

        /// <summary>The world box of what is drawn (a point at the transform for renderers with no size).</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's rectangle (pixels / pixelsPerUnit, around its pivot) carried through the transform.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                float ppu = sprite.pixelsPerUnit;
                Rect r = sprite.rect;
                var size = new Vector3(r.width / ppu, r.height / ppu, 0);
                var center = new Vector3((r.width / 2 - sprite.pivot.x) / ppu, (r.height / 2 - sprite.pivot.y) / ppu, 0);
                return Bounds.Enclose(transform, center, size);
            }
        }
    }

    /// <summary>
    /// bounds stay a zero-size box at the transform position whatever mesh the MeshFilter holds;
    /// Unity encloses the mesh.
    /// </summary>
    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// vertices is always empty and cannot be set, so vertexCount is always 0; Unity's Mesh
        /// takes assigned vertices.
        /// </summary>
        public Vector3[] vertices { get; } = new Vector3[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int vertexCount => vertices.Length;
        public void MarkDynamic() { }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Font : Object { }

    public sealed class Sprite : Object
    {
        // A placeholder sprite (from Resources) is 100 x 100 pixels at 100 pixels per unit, pivot in the centre.
        public Rect rect { get; private set; } = new Rect(0, 0, 100, 100);
        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; } = new Vector2(50, 50);
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>pivot is relative to the rect (0..1). Nothing is drawn, so the texture is not kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A texture that holds its pixels (row 0 is the bottom row, as in Unity).</summary>
    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            base.width = width;
            base.height = height;
            this.format = format;
            m_Pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            // Coordinates outside the texture are always clamped to the edge; Unity follows the
            // texture's wrap mode, which repeats by default.
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        /// <summary>
        /// miplevel is ignored, as no mipmaps are kept: every level gives the full-size pixels,
        /// while Unity's higher levels are smaller.
        /// </summary>
        public Color[] GetPixels(int miplevel) => GetPixels();

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }

        public void Apply() { }
        /// <summary>
        /// makeNoLongerReadable is ignored, so the pixels stay readable; in Unity later reads of
        /// such a texture fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        /// <summary>Reads from the screen; nothing is drawn, so the screen is black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, Color.black);
        }

        /// <summary>A PNG of the pixels (RGBA, 8 bits per channel).</summary>
        public byte[] EncodeToPNG() => Png.Encode(width, height, m_Pixels);

        /// <summary>Loads a PNG (8-bit RGB/RGBA/gray, not interlaced) and resizes the texture to it.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also takes JPG data; here anything but the PNGs Png.TryDecode
            // accepts gives false and leaves the texture as it was.
            if (!Png.TryDecode(data, out int w, out int h, out Color[] pixels)) return false;
            base.width = w;
            base.height = h;
            m_Pixels = pixels;
            return true;
        }
    }

    /// <summary>A small PNG writer/reader for Texture2D.</summary>
    internal static class Png
    {
        private static readonly uint[] s_Crc = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        internal static uint Crc32(byte[] data, int start, int count, uint crc = 0xFFFFFFFFu)
        {
            for (int i = start; i < start + count; i++) crc = s_Crc[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc32(head, 4, 4);
            crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            WriteBE(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        private static void WriteBE(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static uint ReadBE(byte[] b, int at) => (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);

        internal static byte[] Encode(int width, int height, Color[] pixels)
        {
            var raw = new byte[height * (width * 4 + 1)];
            int o = 0;
            for (int y = height - 1; y >= 0; y--) // PNG rows run top to bottom
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
                }
            }
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)width);
            WriteBE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
            Chunk(ms, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        internal static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80) return false;
            int colorType = 0, bitDepth = 0, interlace = 0;
            var idat = new MemoryStream();
            for (int at = 8; at + 8 <= data.Length;)
            {
                int len = (int)ReadBE(data, at);
                string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
                if (type == "IHDR")
                {
                    width = (int)ReadBE(data, at + 8);
                    height = (int)ReadBE(data, at + 12);
                    bitDepth = data[at + 16];
                    colorType = data[at + 17];
                    interlace = data[at + 20];
                }
                else if (type == "IDAT") idat.Write(data, at + 8, len);
                else if (type == "IEND") break;
                at += 12 + len;
            }
            int channels = colorType switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
            if (bitDepth != 8 || channels == 0 || interlace != 0 || width <= 0 || height <= 0) return false;
            byte[] raw;
            using (var zs = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress))
            using (var outMs = new MemoryStream()) { zs.CopyTo(outMs); raw = outMs.ToArray(); }
            int stride = width * channels;
            if (raw.Length < height * (stride + 1)) return false;
            var prev = new byte[stride];
            var cur = new byte[stride];
            pixels = new Color[width * height];
            for (int row = 0; row < height; row++)
            {
                int filter = raw[row * (stride + 1)];
                Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int add = filter switch
                    {
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => 0,
                    };
                    cur[i] = (byte)(cur[i] + add);
                }
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    int p = x * channels;
                    float r, g, bl, al = 1f;
                    if (channels <= 2) { r = g = bl = cur[p] / 255f; if (channels == 2) al = cur[p + 1] / 255f; }
                    else { r = cur[p] / 255f; g = cur[p + 1] / 255f; bl = cur[p + 2] / 255f; if (channels == 4) al = cur[p + 3] / 255f; }
                    pixels[y * width + x] = new Color(r, g, bl, al);
                }
                (prev, cur) = (cur, prev);
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// scaleFactor and planeDistance are fixed at 1 and 100 here; Unity lets both be set.
        /// </summary>
        public float scaleFactor { get; } = 1f;
        public float planeDistance { get; } = 100f;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        /// <summary>
        /// ignoreParentGroups is always false and cannot be set; in Unity it can.
        /// </summary>
        public bool ignoreParentGroups { get; }
    }
}
