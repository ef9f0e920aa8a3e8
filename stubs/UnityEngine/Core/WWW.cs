// Stands in for UnityEngine.WWW for local files (a path or a file:// URL); the read is done at once.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly byte[] _bytes;

        public WWW(string url)
        {
            string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { _bytes = new byte[0]; }
        }

        public override bool keepWaiting => false;
        public string text => Encoding.UTF8.GetString(_bytes);

        // Unity shows an image it cannot read as an 8x8 stand-in.
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8);
                if (!tex.LoadImage(_bytes)) tex.Init(8, 8, 1, TextureFormat.RGBA32);
                return tex;
            }
        }
    }
}
