// Stands in for UnityEngine's meshes, materials, shaders, renderers, lights, text meshes, fonts and GL.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum GraphicsDeviceType { Null = 4 }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum LightType { Spot, Directional, Point }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class Mesh : Object
    {
        // A new mesh has one empty submesh, as in Unity.
        readonly List<(int[] indices, MeshTopology topology)> _submeshes = new List<(int[], MeshTopology)> { (new int[0], MeshTopology.Triangles) };

        /// <summary>
        /// Unity's vertex and uv getters, like its GetIndices, return copies; these getters and
        /// GetIndices below return the stored arrays, so editing a returned array changes the mesh.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector2[] uv3 { get; set; } = new Vector2[0];
        public Vector2[] uv4 { get; set; } = new Vector2[0];
        public Rendering.IndexFormat indexFormat { get; set; }

        public int[] triangles { set => SetIndices(value, MeshTopology.Triangles, 0); }

        /// <summary>
        /// Unity rejects a submesh index past subMeshCount and indices outside the vertex range;
        /// this stub grows the submesh list to fit and stores any indices unchecked.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            while (_submeshes.Count <= submesh) _submeshes.Add((new int[0], MeshTopology.Triangles));
            _submeshes[submesh] = (indices, topology);
        }

        public int[] GetIndices(int submesh) => _submeshes[submesh].indices;

        // Empties the vertex data and the indices of every submesh.
        public void Clear()
        {
            vertices = normals = new Vector3[0];
            uv = uv2 = uv3 = uv4 = new Vector2[0];
            for (int i = 0; i < _submeshes.Count; i++) _submeshes[i] = (new int[0], _submeshes[i].topology);
        }

        internal IEnumerable<int[]> Triangles()
        {
            foreach (var (indices, topology) in _submeshes)
                if (topology == MeshTopology.Triangles)
                    for (int i = 0; i + 2 < indices.Length; i += 3) yield return new[] { indices[i], indices[i + 1], indices[i + 2] };
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly List<string> _names = new List<string>();
        internal static readonly Material _globals = new Material((Shader)null);

        Shader() { }

        /// <summary>
        /// Unity gives null for a shader name it does not know; here every name yields a shader,
        /// made once and then reused.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out Shader s)) _shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                _ids[name] = id = _names.Count;
                _names.Add(name);
            }
            return id;
        }

        internal static string NameOf(int id) => _names[id];

        public static void SetGlobalFloat(string name, float value) => _globals.SetFloat(name, value);
        public static void SetGlobalFloat(int nameID, float value) => _globals.SetFloat(nameID, value);
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => _globals.SetMatrix(name, value);
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => _globals.SetMatrix(nameID, value);
        public static void EnableKeyword(string keyword) => _globals.EnableKeyword(keyword);
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            name = shader?.name ?? "";
        }

        T Get<T>(string name) => _values.TryGetValue(name, out object v) ? (T)v : default;

        public void SetTexture(string name, Texture value) => _values[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.NameOf(nameID), value);
        public void SetFloat(string name, float value) => _values[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.NameOf(nameID), value);
        public void SetInt(string name, int value) => _values[name] = (float)value;
        public void SetInt(int nameID, int value) => SetInt(Shader.NameOf(nameID), value);
        public void SetColor(string name, Color value) => _values[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.NameOf(nameID), value);
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.NameOf(nameID), value);
        public void SetMatrix(string name, Matrix4x4 value) => _values[name] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => SetMatrix(Shader.NameOf(nameID), value);
        public void SetFloatArray(string name, float[] values) => _values[name] = (float[])values.Clone();

        public Texture GetTexture(string name) => Get<Texture>(name);
        public float GetFloat(string name) => Get<float>(name);
        public Color GetColor(string name) => Get<Color>(name);
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(name);

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }

    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public sealed class MeshFilter : Component
    {
        /// <summary>
        /// Unity duplicates an assigned shared mesh on the first read of mesh, so edits stay on
        /// that filter; here mesh returns sharedMesh itself.
        /// </summary>
        public Mesh sharedMesh { get; set; }
        // A filter without a mesh gets a new one on first read, as in Unity.
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity's material getter gives the renderer its own copy of the shared material on first
        /// read; this returns the stored material itself.
        /// </summary>
        public Material material { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float range { get; set; } = 10;
        public float intensity { get; set; } = 1;
        public LightRenderMode renderMode { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        internal override string DescribeState() => "text=\"" + text.Replace("\n", "\\n") + "\"";
    }

    public static class GL
    {
        // Calls the native plugin's render-event callback, as the render thread would.
        public static unsafe void IssuePluginEvent(IntPtr callback, int eventID)
        {
            // Unity queues the event for its render thread and returns; here the callback runs at
            // once on the calling thread.
            if (callback != IntPtr.Zero) ((delegate* unmanaged<int, void>)callback)(eventID);
        }
    }
}
