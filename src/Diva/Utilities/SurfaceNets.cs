/*
 * Builds a triangle mesh around a set of occupied integer voxel positions. CreateBinaryMesh scans
 * each cell of eight neighbouring voxels inside the bounds. Where a cell's corners are not all in
 * one state, it places a vertex at the average of the midpoints of the edges that change state.
 * For each such edge it then joins the four surrounding cells with a quad through Quad, which also
 * accumulates face normals. The lists and the Mesh are fields, so every call clears them and
 * returns the same Mesh object refilled.
 */
using System.Collections.Generic;
using UnityEngine;
using Diva.Utilities;

namespace Diva.Utilities
{
    public class SurfaceNets
    {
        /// <summary>
        /// CreateBinaryMesh overwrites both values with 0 and 255 at its start.
        /// </summary>
        public void SetThreshold(byte min, byte max)
        {
            _min_threshold = min;
            _max_threshold = max;
        }

        public void SetScale(Vector3 s)
        {
            _scale = s;
        }

        /// <summary>
        /// Lookups treat min_dimensions as inclusive and max_dimensions as exclusive. The far
        /// corner of a cell reaches max − 1, so the last cell origin on each axis is max − 2.
        /// </summary>
        public Mesh CreateBinaryMesh(HashSet<Vector3Int> voxel_hashset, Vector3Int min_dimensions, Vector3Int max_dimensions)
        {
            _min_threshold = 0;
            _max_threshold = 255;

            _vertices.Clear();
            _normals.Clear();
            _indices.Clear();

            _mesh.Clear();
            // 32-bit indices let the mesh exceed 65,535 vertices.
            _mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;

            // cube_indexes stores vertex indices for only two z-layers of cells, chosen by parity.
            // Quads look back at most one layer (z − 1), which the previous z pass filled, so z
            // must stay the outer loop.
            var dimensions = max_dimensions - min_dimensions;
            var cube_indexes = new int[dimensions.x * dimensions.y * 2];

            for(int z = min_dimensions.z; z < max_dimensions.z - 1; ++z)
            {
                for(int y = min_dimensions.y; y < max_dimensions.y - 1; ++y)
                {
                    for(int x = min_dimensions.x; x < max_dimensions.x - 1; ++x)
                    {
                        // Sample cube corners
                        var values = new byte[]
                        {
                            voxel_hashset.Contains(new Vector3Int(x + 0, y + 0, z + 0)) ? (byte)1 : (byte)0,
                            voxel_hashset.Contains(new Vector3Int(x + 1, y + 0, z + 0)) ? (byte)1 : (byte)0,
                            voxel_hashset.Contains(new Vector3Int(x + 0, y + 1, z + 0)) ? (byte)1 : (byte)0,
                            voxel_hashset.Contains(new Vector3Int(x + 1, y + 1, z + 0)) ? (byte)1 : (byte)0,
                            voxel_hashset.Contains(new Vector3Int(x + 0, y + 0, z + 1)) ? (byte)1 : (byte)0,
                            voxel_hashset.Contains(new Vector3Int(x + 1, y + 0, z + 1)) ? (byte)1 : (byte)0,
                            voxel_hashset.Contains(new Vector3Int(x + 0, y + 1, z + 1)) ? (byte)1 : (byte)0,
                            voxel_hashset.Contains(new Vector3Int(x + 1, y + 1, z + 1)) ? (byte)1 : (byte)0
                        };

                        // Early exit if none or all corners are in same state
                        if (((values[0] > _min_threshold ? 1 : 0) | (values[1] > _min_threshold ? 1 : 0) | (values[2] > _min_threshold ? 1 : 0) | (values[3] > _min_threshold ? 1 : 0) | (values[4] > _min_threshold ? 1 : 0) | (values[5] > _min_threshold ? 1 : 0) | (values[6] > _min_threshold ? 1 : 0) | (values[7] > _min_threshold ? 1 : 0)) == 0x00 || ((values[0] > _min_threshold ? 1 : 0) & (values[1] > _min_threshold ? 1 : 0) & (values[2] > _min_threshold ? 1 : 0) & (values[3] > _min_threshold ? 1 : 0) & (values[4] > _min_threshold ? 1 : 0) & (values[5] > _min_threshold ? 1 : 0) & (values[6] > _min_threshold ? 1 : 0) & (values[7] > _min_threshold ? 1 : 0)) == 0x01)
                        {
                            // Skipped cells leave a stale slot. Stale slots are never read,
                            // because every cell around a crossing edge has mixed corners and
                            // writes its slot.
                            continue;
                        }

                        // Determine vertex position
                        var average = Vector3.zero;
                        // With samples of 0 and 1, (va + vb) / 2 is always 0.5, so an x-edge from
                        // (x, y, z) adds (x + 0.5, y, z). A mixed cell has at least one crossing
                        // edge, so average_n is at least 1 at the division.
                        float average_n = 0f;
                        DoEdgeBinary(values[0], values[1], 0, new Vector3Int(x, y, z), ref average, ref average_n);
                        DoEdgeBinary(values[2], values[3], 0, new Vector3Int(x, y + 1, z), ref average, ref average_n);
                        DoEdgeBinary(values[4], values[5], 0, new Vector3Int(x, y, z + 1), ref average, ref average_n);
                        DoEdgeBinary(values[6], values[7], 0, new Vector3Int(x, y + 1, z + 1), ref average, ref average_n);
                        DoEdgeBinary(values[0], values[2], 1, new Vector3Int(x, y, z), ref average, ref average_n);
                        DoEdgeBinary(values[1], values[3], 1, new Vector3Int(x + 1, y, z), ref average, ref average_n);
                        DoEdgeBinary(values[4], values[6], 1, new Vector3Int(x, y, z + 1), ref average, ref average_n);
                        DoEdgeBinary(values[5], values[7], 1, new Vector3Int(x + 1, y, z + 1), ref average, ref average_n);
                        DoEdgeBinary(values[0], values[4], 2, new Vector3Int(x, y, z), ref average, ref average_n);
                        DoEdgeBinary(values[1], values[5], 2, new Vector3Int(x + 1, y, z), ref average, ref average_n);
                        DoEdgeBinary(values[2], values[6], 2, new Vector3Int(x, y + 1, z), ref average, ref average_n);
                        DoEdgeBinary(values[3], values[7], 2, new Vector3Int(x + 1, y + 1, z), ref average, ref average_n);
                        average = average / average_n;

                        // Add vertex to buffer
                        cube_indexes[Offset3DSlab(new Vector3Int(x, y, z) - min_dimensions, dimensions)] = _vertices.Count;
                        _vertices.Add(average);
                        _normals.Add(Vector3.zero);

                        // Add new triangles if the edge intersects
                        bool flip = values[0] > _min_threshold;
                        // The four cells sharing the x-edge at the cell origin are (x, y, z), (x,
                        // y, z − 1), (x, y − 1, z − 1) and (x, y − 1, z); the guards keep those
                        // neighbours in range. The next two blocks handle the y- and z-edges the
                        // same way. flip reverses the winding when the origin voxel is inside, so
                        // faces turn consistently whichever side is filled.
                        if (y > min_dimensions.y && z > min_dimensions.z && (values[0] > _min_threshold != values[1] > _min_threshold))
                        {
                            Quad(flip,
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y, z) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y, z - 1) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y - 1, z - 1) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y - 1, z) - min_dimensions, dimensions)]);
                        }
                        if (x > min_dimensions.x && z > min_dimensions.z && (values[0] > _min_threshold != values[2] > _min_threshold))
                        {
                            Quad(flip,
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y, z) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x - 1, y, z) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x - 1, y, z - 1) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y, z - 1) - min_dimensions, dimensions)]);
                        }
                        if (x > min_dimensions.x && y > min_dimensions.y && (values[0] > _min_threshold != values[4] > _min_threshold))
                        {
                            Quad(flip,
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y, z) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x, y - 1, z) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x - 1, y - 1, z) - min_dimensions, dimensions)],
                                cube_indexes[Offset3DSlab(new Vector3Int(x - 1, y, z) - min_dimensions, dimensions)]);
                        }
                    }
                }
            }

            _mesh.vertices = _vertices.ToArray();
            _mesh.triangles = _indices.ToArray();
            _mesh.normals = _normals.ToArray();
            Debug.Log(_vertices.Count + " Vertices");
            return _mesh;
        }

        /// <summary>
        /// A sample counts as inside only when strictly between the two thresholds. The edge
        /// contributes only when its ends differ in that test.
        /// </summary>
        private void DoEdge(byte va, byte vb, int axis, Vector3 p, ref Vector3 average, ref float average_n)
        {
            // Do not interpolate edges that do not cross the surface
            if (((va > _min_threshold) && (va < _max_threshold)) == ((vb > _min_threshold) && (vb < _max_threshold)))
                return;

            p[axis] += (va + vb) / 2f;
            average += p;
            average_n += 1f;
        }

        private void DoEdgeBinary(byte va, byte vb, int axis, Vector3 p, ref Vector3 average, ref float average_n)
        {
            // Do not interpolate edges that do not cross the surface

            if ((va > _min_threshold) == (vb > _min_threshold))
                return;

            // p is a struct passed by value, so this shift does not reach the caller.
            p[axis] += (va + vb) / 2f;
            average += p;
            average_n += 1f;
        }

        /// <summary>
        /// Emits triangles (ia, ib, ic) and (ia, ic, id); flip swaps ib and id, reversing both.
        /// Each triangle's cross product, whose length is twice its area, is added to its three
        /// vertices' normals, so larger faces weigh more.
        /// </summary>
        private void Quad(bool flip, int ia, int ib, int ic, int id)
        {
            if (flip)
            {
                var temp = ib;
                ib = id;
                id = temp;
            }

            var p0 = _vertices[ia];
            var p1 = _vertices[ib];
            var p2 = _vertices[ic];
            var p3 = _vertices[id];

            var n0 = _normals[ia];
            var n1 = _normals[ib];
            var n2 = _normals[ic];
            var n3 = _normals[id];

            var u = p0 - p1;
            var v = Vector3.Cross(p2 - p1, u);
            n0 += v;
            n1 += v;
            n2 += v;

            u = p0 - p2;
            v = Vector3.Cross(p3 - p2, u);
            n0 += v;
            n2 += v;
            n3 += v;

            // Vector3 is a value type, so the summed copies must be written back.
            _normals[ia] = n0;
            _normals[ib] = n1;
            _normals[ic] = n2;
            _normals[id] = n3;

            // Unity Mesh Implementation
            _indices.Add(ia);
            _indices.Add(ib);
            _indices.Add(ic);
            _indices.Add(ia);
            _indices.Add(ic);
            _indices.Add(id);
        }

        /// <summary>
        /// Linear index with x fastest, then y, then z: in a 4 × 4 × 4 grid, (1, 2, 3) maps to (3 ·
        /// 4 + 2) · 4 + 1 = 57.
        /// </summary>
        private int Offset3D(Vector3Int p, Vector3Int size)
        {
            return (((p.z) * size.y + p.y) * size.x + p.x);
        }

        /// <summary>
        /// z folds to its parity, giving two alternating layers: in a 4 × 4 grid, (1, 2, 3) maps to
        /// 16 + 8 + 1 = 25. p.z must be non-negative, which CreateBinaryMesh ensures by subtracting
        /// min_dimensions.
        /// </summary>
        private int Offset3DSlab(Vector3Int p, Vector3Int size)
        {
            return (size.x * size.y) * (p.z % 2) + (p.y * size.x) + p.x;
        }

        private string IntPosToString(int x, int y, int z)
        {
            return x.ToString() + " " + y.ToString() + " " + z.ToString();
        }

        private string IntPosToString(Vector3Int v)
        {
            return v.x.ToString() + " " + v.y.ToString() + " " + v.z.ToString();
        }

        /// <summary>
        /// Reused by every call and cleared at its start. Entry i of _vertices pairs with entry i
        /// of _normals.
        /// </summary>
        private List<Vector3> _vertices = new List<Vector3>();
        private List<Vector3> _normals = new List<Vector3>();
        private List<int> _indices = new List<int>();
        private Mesh _mesh = new Mesh();

        /// <summary>
        /// Samples above _min_threshold count as inside. Only DoEdge also checks _max_threshold.
        /// </summary>
        private byte _max_threshold = 255;
        private byte _min_threshold;
        private Vector3 _scale;
    }
}
