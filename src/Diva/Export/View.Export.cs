using System;
using Diva.Scene.View.Clipper;
using UnityEngine;

namespace Diva.Export
{
    /// <summary>
    /// visualization_parameters.json: the volume's scales, its lighting and its ray-marching steps.
    /// </summary>
    [Serializable]
    public class VisualizationParameters
    {
        public float _scale_x, _scale_y, _scale_z;
        public float _scale_factor;
        public float _ambient, _diffuse;
        public uint _steps;
    }

    /// <summary>
    /// A clipping plane of clipper.json.
    /// </summary>
    [Serializable]
    public class ClipperParameters
    {
        public uint _plane_number;
        public Vector3 _local_position;
        public Quaternion _local_rotation;

        public static ClipperParameters FromClipper(ClippingPlane clipping_plane)
        {
            return new ClipperParameters { _plane_number = clipping_plane._plane_number, _local_position = clipping_plane._local_position, _local_rotation = clipping_plane._local_rotation };
        }
    }

    [Serializable]
    public class ClipperArray
    {
        public ClipperParameters[] _clipper_parameters;
    }

    /// <summary>
    /// screen_captures.json: the paths of the volume's screen captures.
    /// </summary>
    [Serializable]
    public class ScreenCaptureArray
    {
        public string[] _screen_captures;
    }
}
