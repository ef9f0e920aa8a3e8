using System.Collections.Generic;
using UnityEngine;
using Diva.Scene.Interact.Selector;

namespace Diva.Scene.Interact.Cropper
{
    /// <summary>
    /// Fills the given voxel list, on a background thread, with every voxel whose centre lies in
    /// the hull of any label that has at least four points. The points are copied when the
    /// rasterizer is made, so later edits do not reach a running rasterization.
    /// </summary>
    public class ConvexHullRasterizer : RunnableThread
    {
        private List<Vector3Int> _voxels;
        private Vector3[][] _local_positions;
        private uint _width, _height, _depth;

        public ConvexHullRasterizer(ref List<Vector3Int> voxels, ConvexHullData[] convex_hulls, uint width, uint height, uint depth)
        {
            _voxels = voxels;
            _local_positions = new Vector3[convex_hulls.Length][];
            for (int i = 0; i < convex_hulls.Length; i++)
            {
                _local_positions[i] = convex_hulls[i]._local_positions.ToArray();
            }
            _width = width;
            _height = height;
            _depth = depth;
        }

        public bool ThreadRunning()
        {
            return _running;
        }

        protected override void Run()
        {
            _voxels.Clear();
            List<ConvexHull> hulls = new List<ConvexHull>();
            Vector3 minimum = new Vector3(_width, _height, _depth), maximum = Vector3.zero;
            foreach (Vector3[] positions in _local_positions)
            {
                // A hull of its own, so the cropper's hulls are not touched from this thread.
                ConvexHull hull = new ConvexHull(_width, _height, _depth);
                hull.Build(positions);
                if (hull._volume > 0)
                {
                    hulls.Add(hull);
                    foreach (Vector3 position in positions)
                    {
                        Vector3 p = Utilities.Math.LocalToVolumePosition(position, _width, _height, _depth);
                        minimum = new Vector3(Mathf.Min(minimum.x, p.x), Mathf.Min(minimum.y, p.y), Mathf.Min(minimum.z, p.z));
                        maximum = new Vector3(Mathf.Max(maximum.x, p.x), Mathf.Max(maximum.y, p.y), Mathf.Max(maximum.z, p.z));
                    }
                }
            }

            // Only the voxels of the hulls' bounding box, clamped to the volume, are tested.
            _voxels.AddRange(SelectorInstance.BoxVoxels(minimum, maximum, _width, _height, _depth, centre => hulls.Exists(hull => hull.Inside(centre))));
            Stop();
        }
    }
}
