using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.Film.Spline{
    // Class that encapsulates a set of gameobjects spline segment
    [System.Serializable]
    public class SplineSegment {
        // The root GameObject containing this spline segment, simplifying instancing
        public GameObject _root_go;

        // The volume positions of the spline segment commponents
        public List<Vector3> _volume_positions;

        // The rotation data of the spline segment components
        public List<Quaternion> _local_rotations;

        // References to the spline segment components
        public List<SplineScript> _spline_scripts;

        // Cosmetic spline section for visualisation
        public GameObject _spline_section;
    }
}
