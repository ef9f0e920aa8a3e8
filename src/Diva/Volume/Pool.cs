using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Diva.Utilities;

namespace Diva.Volume
{
    public enum FeatureFormat : uint
    {
        CSV,
        TIFF,
        TCPIP,
    }

    /// <summary>
    /// Feature type enum for 3D filtering
    /// </summary>
    public enum FeatureType : uint
    {
        /// <summary>
        /// From MINIMUM_3x3x3 to ENTROPY_7x7x7, a value is 1 + 3 × family + size step, e.g.
        /// MEAN_5x5x5 = 1 + 3×2 + 1 = 8.
        /// </summary>
        PIXEL_VALUE,
        MINIMUM_3x3x3,
        MINIMUM_5x5x5,
        MINIMUM_7x7x7,
        MAXIMUM_3x3x3,
        MAXIMUM_5x5x5,
        MAXIMUM_7x7x7,
        MEAN_3x3x3,
        MEAN_5x5x5,
        MEAN_7x7x7,
        STDDEV_3x3x3,
        STDDEV_5x5x5,
        STDDEV_7x7x7,
        GAUSSIAN_3x3x3,
        GAUSSIAN_5x5x5,
        GAUSSIAN_7x7x7,
        GRADIENT_3x3x3,
        GRADIENT_5x5x5,
        GRADIENT_7x7x7,
        LAPLACE_3x3x3,
        LAPLACE_5x5x5,
        LAPLACE_7x7x7,
        VALUE_M_BLUR_3x3x3,
        VALUE_M_BLUR_5x5x5,
        VALUE_M_BLUR_7x7x7,
        MEDIAN_3x3x3,
        MEDIAN_5x5x5,
        MEDIAN_7x7x7,
        ENTROPY_3x3x3,
        ENTROPY_5x5x5,
        ENTROPY_7x7x7,
        /// <summary>
        /// Larger kernels start at 31 and do not follow that pattern; values are implicit, so
        /// inserting a member renumbers everything after it.
        /// </summary>
        MINIMUM_9x9x9,
        MINIMUM_11x11x11,
        MAXIMUM_9x9x9,
        MAXIMUM_11x11x11,
        MEAN_9x9x9,
        MEAN_11x11x11,
        STDDEV_9x9x9,
        STDDEV_11x11x11,
        GAUSSIAN_9x9x9,
        GAUSSIAN_11x11x11,
        GAUSSIAN_19x19x19,
        GAUSSIAN_SIGMA5_5x5x5,
        GAUSSIAN_SIGMA5_9x9x9,
        GAUSSIAN_SIGMA05_5x5x5,
        GAUSSIAN_SIGMA05_9x9x9,
        GRADIENT_9x9x9,
        GRADIENT_11x11x11,
        LAPLACE_9x9x9,
        LAPLACE_11x11x11,
        VALUE_M_BLUR_9x9x9,
        VALUE_M_BLUR_11x11x11,
        MEDIAN_9x9x9,
        MEDIAN_11x11x11,
        ENTROPY_9x9x9,
        ENTROPY_11x11x11,
    }

    /// <summary>
    /// Render resource classes and types for different pools
    /// </summary>
    public enum RenderResourceType : uint
    {
        Volume,
        Surface,
        PointCloud,

        /// <summary>
        /// Placed at 32, which leaves 3 to 31 unassigned after PointCloud.
        /// </summary>
        VR_DUMMY = 32
    }

    /// <summary>
    /// Status codes for the Volume pool
    /// </summary>
    public enum VolumeStatus
    {
        /// <summary>
        /// The codes are not contiguous: -3, -4 and -12 to -15 are unused, and any negative value
        /// is a failure.
        /// </summary>
        TESTING = -99,
        COMPUTE_VOLUME_ALLOCATION_FAILED = -16,
        INVALID_PARAMETER = -11,
        UNAVAILABLE = -10,
        INVALID_FRAME = -9,
        FULL = -8,
        UNSUPPORTED_FORMAT = -7,
        METADATA_READ_FAILED = -6,
        FILE_DOES_NOT_EXIST = -5,
        NOT_LOADED = -2,
        INVALID_HANDLE = -1,
        SUCCESS = 0
    }

    /// <summary>
    /// Controls frame pausing for preloaded animation frames
    /// </summary>
    public enum FrameStatus : uint
    {
        /// <summary>
        /// Paused is zero, so frames start paused unless set.
        /// </summary>
        Paused,
        Playing
    }

    #region Structures

    /// <summary>
    /// Message structure to convey the pool volume information to the 
    /// volume render widget from operations such as popping from the pool.
    /// </summary>
    public struct RenderVolumeInfo
    {
        /// <summary>
        /// Copying this struct copies the handle and the numbers, but the Transform and the updater
        /// array remain shared references.
        /// </summary>
        public RenderResourceHandle _render_resource_handle;             
        public uint _width, _height, _depth;                             // dimensions of the full 3D volume in voxels        
        public uint _x_bricks, _y_bricks, _z_bricks, _bits_per_sample;   // dimensions of the bricked 3D texture in voxels
        public uint _number_of_frames, _number_of_channels;
        public bool _is_single_channel;
        public uint _number_of_bricks;
        public Transform _surrounding_box;
        public Scene.Volume.VolumeShaderUpdate[] _updaters;
        public Scene.BoxInteraction _box_interaction;
        public Vector3 _voxel_scale;
        public ImageOrientation _volume_orientation;
    }
    #endregion
}
