using System;
using System.Collections.Generic;
using Diva.Scene.Film.Spline;
using UnityEngine;

namespace Diva.Export
{
    /// <summary>
    /// The spline of spline.json: the positions of its points (in volume space, which
    /// Spline.LoadSpline takes) and their rotations.
    /// </summary>
    [Serializable]
    public class SplineParameters
    {
        public List<Vector3> _local_positions;
        public List<Quaternion> _local_rotations;

        public static SplineParameters FromSegment(SplineSegment segment)
        {
            return new SplineParameters { _local_positions = new List<Vector3>(segment._volume_positions), _local_rotations = new List<Quaternion>(segment._local_rotations) };
        }
    }

    [Serializable]
    public class SplineSegmentArray
    {
        public SplineParameters _spline_parameters;
    }
}
