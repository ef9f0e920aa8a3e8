using System;
using System.Collections.Generic;
using Diva.Scene.Interact.Cropper;
using Diva.Scene.Interact.Selector;
using UnityEngine;

namespace Diva.Export
{
    /// <summary>
    /// A selection of selector.json: its index, its points in volume space and the tool size of
    /// each.
    /// </summary>
    [Serializable]
    public class SelectorParameters
    {
        public int _index;
        public List<Vector3> _volume_positions;
        public List<uint> _tool_sizes;

        public static SelectorParameters FromSelection(int index, Selection selection)
        {
            return new SelectorParameters { _index = index, _volume_positions = new List<Vector3>(selection._volume_positions), _tool_sizes = new List<uint>(selection._tool_sizes) };
        }
    }

    [Serializable]
    public class SelectorArray
    {
        public SelectorParameters[] _selector_parameters;
    }

    /// <summary>
    /// The tagged voxels of one label in tagger.json.
    /// </summary>
    [Serializable]
    public class TaggerParameters
    {
        public uint _label;
        public List<Vector3Int> _voxel_positions;

        public static TaggerParameters FromTag(uint label, Vector3Int[] voxels)
        {
            return new TaggerParameters { _label = label, _voxel_positions = new List<Vector3Int>(voxels) };
        }
    }

    [Serializable]
    public class TaggerArray
    {
        public TaggerParameters[] _tagger_parameters;
    }

    /// <summary>
    /// A convex hull of cropper.json: its index and its points in local space.
    /// </summary>
    [Serializable]
    public class ConvexHullParameters
    {
        public int _index;
        public List<Vector3> _local_positions;

        public static ConvexHullParameters FromConvexHull(int index, ConvexHullData convex_hull)
        {
            return new ConvexHullParameters { _index = index, _local_positions = new List<Vector3>(convex_hull._local_positions) };
        }
    }

    [Serializable]
    public class ConvexHullArray
    {
        public ConvexHullParameters[] _convex_hull_parameters;
    }
}
