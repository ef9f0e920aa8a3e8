using System;
using System.Collections.Generic;
using Diva.Scene.Measure.Counter;
using Diva.Scene.Measure.Ruler;
using Diva.Scene.Measure.Volumetry;
using UnityEngine;

namespace Diva.Export
{
    /// <summary>
    /// A ruler of ruler.json: its index and its points in volume space.
    /// </summary>
    [Serializable]
    public class RulerParameters
    {
        public int _index;
        public List<Vector3> _volume_positions;

        public static RulerParameters FromSegment(int index, RulerSegment segment)
        {
            return new RulerParameters { _index = index, _volume_positions = new List<Vector3>(segment._volume_positions) };
        }
    }

    [Serializable]
    public class RulerSegmentArray
    {
        public RulerParameters[] _ruler_parameters;
    }

    /// <summary>
    /// A count group of counter.json: its index and its points in volume space.
    /// </summary>
    [Serializable]
    public class CounterParameters
    {
        public int _index;
        public List<Vector3> _volume_positions;

        public static CounterParameters FromCount(int index, Count count)
        {
            return new CounterParameters { _index = index, _volume_positions = new List<Vector3>(count._volume_positions) };
        }
    }

    [Serializable]
    public class CounterArray
    {
        public CounterParameters[] _counter_parameters;
    }

    /// <summary>
    /// A volumetry group of volumetry.json: its index and its ellipsoids, centre in xyz and radius
    /// in w.
    /// </summary>
    [Serializable]
    public class VolumetryParameters
    {
        public int _index;
        public List<Vector4> _volume_positions;

        public static VolumetryParameters FromVolumetry(int index, Ellipsoid[] ellipsoids)
        {
            VolumetryParameters output = new VolumetryParameters { _index = index, _volume_positions = new List<Vector4>() };
            foreach (Ellipsoid ellipsoid in ellipsoids)
            {
                Vector3 p = ellipsoid._volume_position;
                output._volume_positions.Add(new Vector4(p.x, p.y, p.z, ellipsoid._radius));
            }
            return output;
        }
    }

    [Serializable]
    public class VolumetryArray
    {
        public VolumetryParameters[] _volumetry_parameters;
    }
}
