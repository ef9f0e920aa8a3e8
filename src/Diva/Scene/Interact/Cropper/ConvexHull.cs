using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.Interact.Cropper
{
    /// <summary>
    /// The convex hull of one label's points, built incrementally in voxel units (local -0.5 to
    /// 0.5 spans 0 to the volume's size). Faces keep their normals pointing outwards, so a point is
    /// inside when it lies behind every face. Fewer than four points, or points in one plane, give
    /// no faces and a volume of 0.
    /// </summary>
    public class ConvexHull
    {
        // Volume of the hull in cubic voxels
        public float _volume;

        private uint _width, _height, _depth;
        private Vector3[] _points;
        private List<int[]> _faces = new List<int[]>();
        // Tolerance in voxels, so points on a face count as inside
        private const float _epsilon = 1e-3f;

        public ConvexHull(uint width, uint height, uint depth)
        {
            _width = width;
            _height = height;
            _depth = depth;
        }

        /// <summary>
        /// Builds the hull and returns its edges as a line mesh over the given local positions.
        /// </summary>
        public Mesh GenerateMesh(Vector3[] local_positions)
        {
            Build(local_positions);
            List<int> line_indices = new List<int>();
            foreach (int[] face in _faces)
            {
                line_indices.AddRange(new int[] { face[0], face[1], face[1], face[2], face[2], face[0] });
            }
            Mesh mesh = new Mesh();
            mesh.vertices = local_positions;
            mesh.SetIndices(line_indices.ToArray(), MeshTopology.Lines, 0);
            return mesh;
        }

        public void Build(Vector3[] local_positions)
        {
            _faces.Clear();
            _volume = 0;
            _points = new Vector3[local_positions.Length];
            for (int i = 0; i < _points.Length; i++)
            {
                _points[i] = Utilities.Math.LocalToVolumePosition(local_positions[i], _width, _height, _depth);
            }
            if (_points.Length < 4)
            {
                return;
            }

            // Starting tetrahedron: the point farthest from the first, then farthest from their
            // line, then farthest from their plane.
            int a = 0, b = 0, c = 0, d = 0;
            for (int i = 0; i < _points.Length; i++)
            {
                if (Vector3.Distance(_points[i], _points[a]) > Vector3.Distance(_points[b], _points[a]))
                {
                    b = i;
                }
            }
            Vector3 ab = (_points[b] - _points[a]).normalized;
            for (int i = 0; i < _points.Length; i++)
            {
                if (Vector3.Magnitude(Vector3.Cross(_points[i] - _points[a], ab)) > Vector3.Magnitude(Vector3.Cross(_points[c] - _points[a], ab)))
                {
                    c = i;
                }
            }
            Vector3 normal = Vector3.Cross(_points[b] - _points[a], _points[c] - _points[a]).normalized;
            for (int i = 0; i < _points.Length; i++)
            {
                if (Mathf.Abs(Vector3.Dot(_points[i] - _points[a], normal)) > Mathf.Abs(Vector3.Dot(_points[d] - _points[a], normal)))
                {
                    d = i;
                }
            }
            if (Mathf.Abs(Vector3.Dot(_points[d] - _points[a], normal)) < _epsilon)
            {
                return;
            }

            Vector3 centre = (_points[a] + _points[b] + _points[c] + _points[d]) / 4f;
            AddFace(a, b, c, centre);
            AddFace(a, b, d, centre);
            AddFace(a, c, d, centre);
            AddFace(b, c, d, centre);

            for (int i = 0; i < _points.Length; i++)
            {
                List<int[]> visible = _faces.FindAll(face => Distance(face, _points[i]) > _epsilon);
                if (visible.Count == 0)
                {
                    continue;
                }
                // The horizon is made of the visible faces' edges that no other visible face shares
                // (in reverse). Each becomes a new face with the point, keeping the outward winding.
                HashSet<(int, int)> edges = new HashSet<(int, int)>();
                foreach (int[] face in visible)
                {
                    edges.Add((face[0], face[1]));
                    edges.Add((face[1], face[2]));
                    edges.Add((face[2], face[0]));
                }
                _faces.RemoveAll(face => visible.Contains(face));
                foreach ((int, int) edge in edges)
                {
                    if (!edges.Contains((edge.Item2, edge.Item1)))
                    {
                        _faces.Add(new int[] { edge.Item1, edge.Item2, i });
                    }
                }
            }

            foreach (int[] face in _faces)
            {
                _volume += Utilities.Math.Determinant3x3(_points[face[0]] - centre, _points[face[1]] - centre, _points[face[2]] - centre) / 6f;
            }
        }

        /// <summary>
        /// A position in voxel units is inside when it is behind every face, within the tolerance.
        /// </summary>
        public bool Inside(Vector3 volume_position)
        {
            if (_faces.Count == 0)
            {
                return false;
            }
            foreach (int[] face in _faces)
            {
                if (Distance(face, volume_position) > _epsilon)
                {
                    return false;
                }
            }
            return true;
        }

        private void AddFace(int a, int b, int c, Vector3 centre)
        {
            int[] face = new int[] { a, b, c };
            // The centre must lie behind the face, otherwise the winding is flipped.
            _faces.Add(Distance(face, centre) > 0 ? new int[] { a, c, b } : face);
        }

        // Signed distance of a point from the face's plane, positive on the outer side
        private float Distance(int[] face, Vector3 point)
        {
            Vector3 normal = Vector3.Cross(_points[face[1]] - _points[face[0]], _points[face[2]] - _points[face[0]]).normalized;
            return Vector3.Dot(normal, point - _points[face[0]]);
        }
    }
}
