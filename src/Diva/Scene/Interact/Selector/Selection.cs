using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.Interact.Selector
{
    /// <summary>
    /// This class holds a logical selection
    /// </summary>
    [System.Serializable]
    public class Selection
    {
        /// <summary>
        /// Selected from which tool? Which color?
        /// </summary>
        public uint _label;

        /// <summary>
        /// Selected with which tool size?
        /// </summary>
        public uint _tool_size;

        /// <summary>
        /// Root object of the 2D labeling.
        /// </summary>
        public GameObject _label_root_go;

        /// <summary>
        /// 3D index positions indicating which parts of the volume are selected
        /// </summary>
        public List<Vector3> _volume_positions = null;

        /// <summary>
        /// Tool sizes, for a tool that has multiple sizes.
        /// </summary>
        public List<uint> _tool_sizes = null;

        /// <summary>
        /// The selector spheres.
        /// </summary>
        public List<SelectorSphereScript> _selector_sphere_scripts;
    }

    /// <summary>
    /// The attributes of a selected voxel.
    /// </summary>
    public struct VoxelAttribute
    {
        /// <summary>
        /// Which color in the LUT?
        /// </summary>
        public int _color_index;

        /// <summary>
        /// Sphere size.
        /// </summary>
        public SelectorSize _size;

        /// <summary>
        /// Being a struct, it is copied on assignment, so changing a copy leaves the stored
        /// attribute unchanged. The parameterless default gives color index 0 and the zero value of
        /// SelectorSize.
        /// </summary>
        public VoxelAttribute(int color_index, SelectorSize size)
        {
            _color_index = color_index;
            _size = size;
        }
    }
}
