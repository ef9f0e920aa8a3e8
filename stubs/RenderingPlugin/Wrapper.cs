// Stands in for the native rendering plugin that uploads volume bricks into 3D textures.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

namespace RenderingPlugin
{
    public static class Wrapper
    {
        // Copies depth slices of height rows (row_pitch and slice_pitch bytes apart in data) into
        // the texture behind the handle, before returning.
        public static void SetTexture3DData(IntPtr texture_handle, int width, int height, int depth, int row_pitch, int slice_pitch, IntPtr data)
        {
            Texture texture = Texture.FromNativePtr(texture_handle) ?? throw new ArgumentException("No texture behind handle " + texture_handle);
            byte[] texels = new byte[depth * height * row_pitch];
            for (int z = 0; z < depth; z++)
                for (int y = 0; y < height; y++)
                    Marshal.Copy(data + z * slice_pitch + y * row_pitch, texels, (z * height + y) * row_pitch, row_pitch);
            texture.SetPixelData(texels, 0);
        }

        // The uploads are done in SetTexture3DData, so the render event has nothing left to do.
        public static unsafe IntPtr GetRenderEventFunc()
        {
            return (IntPtr)(delegate* unmanaged<int, void>)&OnRenderEvent;
        }

        [UnmanagedCallersOnly]
        private static void OnRenderEvent(int event_id)
        {
        }
    }
}
