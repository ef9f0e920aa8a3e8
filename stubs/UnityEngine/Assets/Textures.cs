// Stands in for UnityEngine's textures (pixel storage, native handles), ImageConversion (PNG) and ScreenCapture.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, R8 = 63 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        static readonly Dictionary<IntPtr, Texture> _native = new Dictionary<IntPtr, Texture>();
        static long _last_handle;
        IntPtr _handle;
        byte[] _data;
        internal int _width, _height, _depth = 1;
        internal TextureFormat _format = TextureFormat.RGBA32;

        public int width => _width;
        public int height => _height;
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        // The handle stands for the GPU texture; the RenderingPlugin stand-in resolves it with FromNativePtr.
        public IntPtr GetNativeTexturePtr()
        {
            if (_handle == IntPtr.Zero) _native[_handle = (IntPtr)(++_last_handle)] = this;
            return _handle;
        }

        public static Texture FromNativePtr(IntPtr handle) => _native.TryGetValue(handle, out Texture t) && t != null ? t : null;

        internal void Init(int w, int h, int d, TextureFormat format)
        {
            _width = w;
            _height = h;
            _depth = d;
            _format = format;
            _data = null;
        }

        int Bpp => _format == TextureFormat.R8 ? 1 : _format == TextureFormat.RGB24 ? 3 : 4;

        // Pixels are allocated on first write, so pools of unused textures cost little.
        internal byte[] Data => _data ??= new byte[_width * _height * _depth * Bpp];

        /// <summary>
        /// mipLevel is ignored and the data always lands in the single stored level, while Unity
        /// writes the level it names.
        /// </summary>
        public void SetPixelData(byte[] data, int mipLevel, int sourceDataStartIndex = 0) =>
            Array.Copy(data, sourceDataStartIndex, Data, 0, Math.Min(Data.Length, data.Length - sourceDataStartIndex));

        internal Color32 Read(int i)
        {
            if (_data == null) return default;
            int o = i * Bpp;
            switch (_format)
            {
                case TextureFormat.R8: return new Color32(_data[o], 0, 0, 255);
                case TextureFormat.RGB24: return new Color32(_data[o], _data[o + 1], _data[o + 2], 255);
                case TextureFormat.ARGB32: return new Color32(_data[o + 1], _data[o + 2], _data[o + 3], _data[o]);
                default: return new Color32(_data[o], _data[o + 1], _data[o + 2], _data[o + 3]);
            }
        }

        internal void Write(int i, Color32 c)
        {
            byte[] d = Data;
            int o = i * Bpp;
            switch (_format)
            {
                case TextureFormat.R8: d[o] = c.r; break;
                case TextureFormat.RGB24: d[o] = c.r; d[o + 1] = c.g; d[o + 2] = c.b; break;
                case TextureFormat.ARGB32: d[o] = c.a; d[o + 1] = c.r; d[o + 2] = c.g; d[o + 3] = c.b; break;
                default: d[o] = c.r; d[o + 1] = c.g; d[o + 2] = c.b; d[o + 3] = c.a; break;
            }
        }

        // Colours past the last pixel are left out, as Unity does.
        internal void SetAll(Color[] colors) { for (int i = 0; i < Math.Min(colors.Length, _width * _height * _depth); i++) Write(i, colors[i]); }

        internal Color[] GetAll()
        {
            var colors = new Color[_width * _height * _depth];
            for (int i = 0; i < colors.Length; i++) colors[i] = Read(i);
            return colors;
        }

        internal static void Release(Texture t)
        {
            if (t._handle != IntPtr.Zero) _native.Remove(t._handle);
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and only one level is stored, while Unity builds a mip chain when it
        /// is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Init(width, height, 1, textureFormat); }

        int Wrap(int v, int size) => wrapMode == TextureWrapMode.Clamp ? Math.Clamp(v, 0, size - 1) : ((v % size) + size) % size;

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Write(y * width + x, color);
        }

        public Color GetPixel(int x, int y) => Read(Wrap(y, height) * width + Wrap(x, width));

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        public void SetPixels(Color[] colors) => SetAll(colors);
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length; i++) Write(i, colors[i]); }
        /// <summary>
        /// Does nothing here, while Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Texture3D : Texture
    {
        /// <summary>
        /// mipChain is ignored, as in Texture2D.
        /// </summary>
        public Texture3D(int width, int height, int depth, TextureFormat textureFormat, bool mipChain) { Init(width, height, depth, textureFormat); }

        public void SetPixels(Color[] colors) => SetAll(colors);
        public Color[] GetPixels() => GetAll();
        /// <summary>
        /// Does nothing here, while Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    // No camera is attached: frames are blank until the console's `webcam FILE.png` gives the camera a picture.
    public sealed class WebCamTexture : Texture
    {
        internal const int WIDTH = 640, HEIGHT = 480;
        internal static Texture2D _picture;

        public WebCamTexture() { Init(WIDTH, HEIGHT, 1, TextureFormat.RGBA32); }

        // A playing camera is taken to deliver a frame every frame.
        public bool didUpdateThisFrame { get; private set; }

        public void Play() { didUpdateThisFrame = true; }

        public Color32[] GetPixels32()
        {
            var pixels = new Color32[width * height];
            for (int i = 0; _picture != null && i < pixels.Length; i++) pixels[i] = _picture.Read(i);
            return pixels;
        }
    }

    public static class ImageConversion
    {
        static readonly uint[] CRC = new uint[256];

        static ImageConversion()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                CRC[n] = c;
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length,
                            (byte)type[0], (byte)type[1], (byte)type[2], (byte)type[3] };
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = CRC[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = CRC[(crc ^ b) & 0xFF] ^ (crc >> 8);
            crc ^= 0xFFFFFFFF;
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }

        static int BigEndian(byte[] b, int o) => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];

        // RGBA, 8 bits a channel; PNG rows run top to bottom, texture rows bottom to top.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = tex.Read(y * w + x);
                        z.Write(new[] { c.r, c.g, c.b, c.a });
                    }
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w,
                                            (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads 8-bit grey, grey+alpha, RGB and RGBA PNGs without interlacing; false for anything else.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data.Length < 33 || BigEndian(data, 0) != unchecked((int)0x89504E47)) return false;
            int w = BigEndian(data, 16), h = BigEndian(data, 20), depth = data[24], type = data[25];
            int channels = type == 0 ? 1 : type == 4 ? 2 : type == 2 ? 3 : type == 6 ? 4 : 0;
            if (depth != 8 || channels == 0 || data[28] != 0) return false;
            var idat = new MemoryStream();
            for (int o = 8; o + 8 <= data.Length;)
            {
                int len = BigEndian(data, o);
                if (data[o + 4] == 'I' && data[o + 5] == 'D' && data[o + 6] == 'A' && data[o + 7] == 'T') idat.Write(data, o + 8, len);
                o += len + 12;
            }
            idat.Position = 0;
            var rows = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(rows);
            byte[] f = rows.ToArray();
            int stride = w * channels;
            if (f.Length < h * (stride + 1)) return false;
            var prev = new byte[stride];
            var cur = new byte[stride];
            tex.Init(w, h, 1, TextureFormat.RGBA32);
            for (int y = 0; y < h; y++)
            {
                int filter = f[y * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int predict = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2
                                : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    cur[i] = (byte)(f[y * (stride + 1) + 1 + i] + predict);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * channels;
                    byte g = cur[o];
                    Color32 px = channels == 1 ? new Color32(g, g, g, 255) : channels == 2 ? new Color32(g, g, g, cur[o + 1])
                               : new Color32(cur[o], cur[o + 1], cur[o + 2], channels == 4 ? cur[o + 3] : (byte)255);
                    tex.Write((h - 1 - y) * w + x, px);
                }
                (prev, cur) = (cur, prev);
            }
            return true;
        }
    }

    public static class ScreenCapture
    {
        // Nothing is rendered: the capture is a blank, opaque screen.
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
    }
}
