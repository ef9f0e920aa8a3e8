// Stands in for UnityEngine.Camera: perspective projections for the 1920x1080 screen (nothing is rendered).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public DepthTextureMode depthTextureMode;

        internal static IEnumerable<Camera> All() => GameObject.SceneObjects.SelectMany(go => go.GetComponents<Camera>()).ToArray();

        public static Camera main => All().FirstOrDefault(c => c.gameObject.tag == "MainCamera" && c.isActiveAndEnabled);

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float Aspect => (float)pixelWidth / pixelHeight;

        // Camera space looks down -z, as in OpenGL; scale of the camera's transform is ignored.
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, -1));
        public Matrix4x4 worldToCameraMatrix => cameraToWorldMatrix.inverse;
        /// <summary>
        /// Always computed from the fields and cannot be assigned, while Unity lets a projection
        /// matrix be set.
        /// </summary>
        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, Aspect, nearClipPlane, farClipPlane);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            return new Vector3(clip.x / clip.w * 0.5f + 0.5f, clip.y / clip.w * 0.5f + 0.5f, -c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float t = System.MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * position.z;
            var c = new Vector3((position.x / pixelWidth * 2f - 1f) * t * Aspect, (position.y / pixelHeight * 2f - 1f) * t, -position.z);
            return cameraToWorldMatrix.MultiplyPoint3x4(c);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
