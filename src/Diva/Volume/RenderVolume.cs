using System;
using UnityEngine;
using Diva.Utilities;
using Diva.Scene;
using Diva.Scene.Default;
using Diva.Scene.Film;
using Diva.Scene.Interact;
using Diva.Scene.Measure;
using Diva.Scene.View;
using Diva.Scene.Volume;

namespace Diva.Volume
{
    /// <summary>
    /// What the scene keeps for one volume it renders: the sizes, the bricks with their textures
    /// and pooled objects, the transfer-function textures and the tools. _external_id is the
    /// volume it shows.
    /// </summary>
    public class RenderVolume<T> where T : Volume
    {
        public T _external_id;

        public uint _width, _height, _depth;
        public uint _bits_per_sample, _number_of_channels, _number_of_frames, _scanline_size;
        public bool _is_single_channel;
        public float _unit_width, _unit_height, _unit_depth;
        public float _scale_x_factor, _scale_y_factor, _scale_z_factor;

        public uint _x_bricks, _y_bricks, _z_bricks, _number_of_bricks;
        public uint[] _brick_indices;
        public GameObject[] _bricks;
        public GameObjectReference[] _bricks_references;
        public Material[] _materials;
        public VolumeShaderUpdate[] _updaters;
        public GameObject _parent, _surrounding_box;
        public GameObjectReference _parent_reference, _surrounding_box_reference;

        /// <summary>
        /// Multi-frame volumes have two buffers of brick textures; _current_buffer picks the one
        /// shown.
        /// </summary>
        public uint _buffers;
        public ushort _current_buffer;
        public Texture3D[] _textures, _second_textures;
        public VolumeTextureReference[] _volume_texture_references, _second_texture_references;
        public IntPtr[] _texture_pointers, _second_texture_pointers;

        public Texture2D[] _1d_transfer_function_texture;
        public VolumeTextureReference[] _1d_transfer_function_texture_references;
        public IntPtr[] _1d_transfer_function_texture_pointers;
        public Texture2D _2d_transfer_function_texture;
        public VolumeTextureReference _2d_transfer_function_texture_references;
        public IntPtr _2d_transfer_function_texture_pointers;

        public bool _filter_applied;

        public DefaultInstance _default_instance;
        public ViewInstance _view_instance;
        public MeasureInstance _measure_instance;
        public InteractInstance _interact_instance;
        public FilmInstance _film_instance;

        /// <summary>
        /// The snapshot the tools are initialised with. _voxel_scale maps the box's unit span to
        /// the volume's physical extent (voxels times voxel size).
        /// </summary>
        public RenderVolumeInfo GetRenderVolumeInfo()
        {
            RenderVolumeInfo info = new RenderVolumeInfo();
            info._render_resource_handle = _external_id._render_resource_handle;
            info._width = _width;
            info._height = _height;
            info._depth = _depth;
            info._x_bricks = _x_bricks;
            info._y_bricks = _y_bricks;
            info._z_bricks = _z_bricks;
            info._bits_per_sample = _bits_per_sample;
            info._number_of_frames = _number_of_frames;
            info._number_of_channels = _number_of_channels;
            info._is_single_channel = _is_single_channel;
            info._number_of_bricks = _number_of_bricks;
            info._surrounding_box = _surrounding_box.transform;
            info._updaters = _updaters;
            info._box_interaction = _surrounding_box.GetComponent<BoxInteraction>();
            info._voxel_scale = new Vector3(_width * _unit_width, _height * _unit_height, _depth * _unit_depth);
            info._volume_orientation = _external_id._volume_data?._orientation ?? ImageOrientation.None;
            return info;
        }
    }
}
