/*
 * Serializable bundle for one ruler segment: a root object plus lists of volume positions,
 * spheres, lines, distances, colliders and line scripts, with no logic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.Measure.Ruler
{
    [System.Serializable]
    public class RulerSegment
    {
        public GameObject _root_go;
        public List<Vector3> _volume_positions;
        public List<GameObject> _spheres;
        public List<GameObject> _lines;
        public List<float> _distances;
        public List<GameObject> _colliders_go;
        public List<LineScript> _line_scripts;
    }
}
