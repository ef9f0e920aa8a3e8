using System.Collections.Generic;
using Diva.Interface;
using Diva.Utilities;

namespace Diva.Volume
{
    /// <summary>
    /// Identifies a resource of the scene: its kind and its index in the scene's table of that
    /// kind (for a volume, ContextScene's _render_volumes).
    /// </summary>
    public class RenderResourceHandle
    {
        public RenderResourceType _type;
        public int _system_id;
    }

    /// <summary>
    /// The image data of a loaded volume and what its loader read about it. Sizes are in voxels,
    /// _image_data holds every frame, and _feature the last computed feature.
    /// </summary>
    public class VolumeData
    {
        public uint _width, _height, _depth;
        public uint _bits_per_sample, _samples_per_pixel;
        public uint _number_of_frames, _current_frame;
        public float _voxel_size_x, _voxel_size_y, _voxel_size_z;
        public byte[] _image_data;
        public byte[] _feature;
        public float[] _normalized_log_histograms;
        public string _file_path;
        public string _md5;
        /// <summary>
        /// The files of a DICOM series, null for other volumes.
        /// </summary>
        public string[] _file_handles_dicom;
        public DICOM.DICOMMetadata _dicom_metadata;
        /// <summary>
        /// The axis a DICOM series' slices run along, None for other volumes.
        /// </summary>
        public ImageOrientation _orientation;

        /// <summary>
        /// A copy of the current frame's bytes.
        /// </summary>
        public byte[] CurrentFrame()
        {
            int size = _image_data.Length / (int)_number_of_frames, start = size * (int)_current_frame;
            return _image_data[start..(start + size)];
        }
    }

    /// <summary>
    /// A volume of the program: the T by which the scene and the interface know it. Compared by
    /// reference.
    /// </summary>
    public class Volume
    {
        public VolumeData _volume_data;
        public RenderResourceHandle _render_resource_handle;
        public Dictionary<WidgetType, AnnotationData> _annotation_data_dictionary = new Dictionary<WidgetType, AnnotationData>();
    }
}
