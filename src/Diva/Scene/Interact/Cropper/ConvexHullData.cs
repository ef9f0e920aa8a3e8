using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.Interact.Cropper
{
    /// <summary>
    /// One label's hull: its points in the volume's local space, their spheres (same order) and
    /// the ConvexHull built from them.
    /// </summary>
    public class ConvexHullData
    {
        public uint _label;
        public GameObject _root_go;
        public List<Vector3> _local_positions;
        public List<ConvexHullPointScript> _point_scripts;
        public ConvexHull _convex_hull;
    }
}
