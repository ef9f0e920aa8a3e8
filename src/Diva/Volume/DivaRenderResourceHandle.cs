using UnityEngine;

namespace Diva.Volume
{
    /// <summary>
    /// Carries a volume's handle and the volume itself on the volume's GameObject, so that a hit
    /// collider leads back to them.
    /// </summary>
    public class DivaRenderResourceHandle : MonoBehaviour
    {
        public RenderResourceType _type;
        public int _system_id;
        public Volume _volume;
    }

    public static class DivaRenderResourceHandleExtensions
    {
        public static DivaRenderResourceHandle AddDivaRenderResourceHandle<T>(this GameObject go, RenderResourceType type, int system_id, T volume) where T : Volume
        {
            DivaRenderResourceHandle handle = go.AddComponent<DivaRenderResourceHandle>();
            handle._type = type;
            handle._system_id = system_id;
            handle._volume = volume;
            return handle;
        }
    }
}
