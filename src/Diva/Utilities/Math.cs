/*
 * Static helpers for integer and vector math, conversions between a centred unit cube and a width
 * × height × depth voxel grid, and procedural mesh builders. GetCircleVertices and
 * GetSphereVertices replace caller arrays through ref parameters. GetCubeSphereVertices lays a
 * lattice over a cube's surface, projects each point onto a sphere with SetVertex, and stitches
 * quads with SetQuad, CreateTopFace and CreateBottomFace, all of which depend on the vertex order
 * that method writes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Diva.Utilities
{
    class Math
    {
        /// <summary>
        /// Decrements, ORs in right shifts so every bit below the highest set bit becomes 1, then
        /// adds 1. For x = 5, 4 (100b) spreads to 7 (111b), giving 8. For x = 8, 7 stays 7, giving
        /// 8, so exact powers of two come back unchanged. In unchecked uint arithmetic, x = 0 and
        /// any x above 2^31 wrap to a result of 0.
        /// </summary>
        public static uint RoundUpToPower2(uint x)
        {
            x--;
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }

        /// <summary>
        /// Cofactor expansion along the first row with v1, v2 and v3 as rows. The result equals v1
        /// · (v2 × v3), so it is zero for coplanar vectors and changes sign when two arguments
        /// swap.
        /// </summary>
        public static float Determinant3x3(Vector3 v1, Vector3 v2, Vector3 v3)
        {
            float a = v1.x;
            float b = v1.y;
            float c = v1.z;
            float d = v2.x;
            float e = v2.y;
            float f = v2.z;
            float g = v3.x;
            float h = v3.y;
            float k = v3.z;

            return a * (e * k - f * h) - b * (d * k - f * g) + c * (d * h - e * g);
        }

        /// <summary>
        /// Doubles once per recursion level until n reaches 0, so PowerOf2(3) = 2 · 2 · 2 · 1 = 8.
        /// n must be non-negative to reach the base case.
        /// </summary>
        public static uint PowerOf2(int n)
        {
            if (n == 0)
            {
                return 1;
            }
            else
            {
                return 2 * PowerOf2(n - 1);
            }
        }

        public static int Max(int a, int b)
        {
            return a >= b ? a : b;
        }

        public static uint Max(uint a, uint b)
        {
            return a >= b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a <= b ? a : b;
        }

        public static uint Min(uint a, uint b)
        {
            return a <= b ? a : b;
        }

        /// <summary>
        /// Theta is measured from the +z axis and phi around the xy-plane, so the pole is on z
        /// rather than Unity's up axis: theta = 0 gives (0, 0, r).
        /// </summary>
        public static Vector3 SphericalToCartesian(float r, float theta, float phi)
        {
            return new Vector3(r * Mathf.Sin(theta) * Mathf.Cos(phi), r * Mathf.Sin(theta) * Mathf.Sin(phi), r * Mathf.Cos(theta));
        }

        /// <summary>
        /// Snaps to the nearest multiple of interval: RoundOff(7.3, 0.5) rounds 14.6 to 15 and
        /// returns 7.5. Mathf.Round sends exact halves to the even integer, so RoundOff(1.25, 0.5)
        /// rounds 2.5 to 2 and returns 1.0.
        /// </summary>
        public static float RoundOff(float i, float interval)
        {
            return Mathf.Round(i / interval) * interval;
        }

        /// <summary>
        /// Produces 361 points at one-degree steps in the xy-plane. Because i runs to 360
        /// inclusive, the last point repeats the first and closes the loop. The indices are simply
        /// 0 to 360.
        /// </summary>
        public static void GetCircleVertices(float radius, ref Vector3[] vertices, ref int[] indices)
        {
            var vertices_list = new List<Vector3>();
            var indices_list = new List<int>();

            for (int i = 0; i <= 360; i++)
            {
                var theta = i * Mathf.Deg2Rad;
                vertices_list.Add(new Vector3(Mathf.Cos(theta), Mathf.Sin(theta), 0) * radius);
                indices_list.Add(i);
            }

            vertices = vertices_list.ToArray();
            indices = indices_list.ToArray();
        }

        /// <summary>
        /// Walks a stacks × slices grid, with theta running from 0 to π and phi from 0 to 2π. It
        /// emits each cell's edges as index pairs, so the index list describes line segments, not
        /// triangles.
        /// </summary>
        public static void GetSphereVertices(float radius, int stacks, int slices, ref Vector3[] vertices, ref int[] indices)
        {
            var vertices_list = new List<Vector3>();
            var indices_list = new List<int>();

            int v0, v1, v2, v3;

            for (int i = 0; i < stacks; ++i)
            {
                var t = i / (float)stacks * Mathf.PI;
                var t1 = (i + 1) / (float)stacks * Mathf.PI;

                for (int j = 0; j < slices; ++j)
                {
                    var p = j / (float)slices * 2.0f * Mathf.PI;
                    var p1 = (j + 1) / (float)slices * 2.0f * Mathf.PI;

                    var p0 = SphericalToCartesian(radius, t, p);
                    var p11 = SphericalToCartesian(radius, t, p1);
                    var p10 = SphericalToCartesian(radius, t1, p1);
                    var p01 = SphericalToCartesian(radius, t1, p);

                    // Cells sharing a corner reuse its index. Contains and IndexOf are linear
                    // scans, so building is quadratic in vertex count.
                    if (vertices_list.Contains(p0))
                        v0 = vertices_list.IndexOf(p0);
                    else
                    {
                        v0 = vertices_list.Count;
                        vertices_list.Add(p0);
                    }

                    if (vertices_list.Contains(p11))
                        v1 = vertices_list.IndexOf(p11);
                    else
                    {
                        v1 = vertices_list.Count;
                        vertices_list.Add(p11);
                    }

                    if (vertices_list.Contains(p10))
                        v2 = vertices_list.IndexOf(p10);
                    else
                    {
                        v2 = vertices_list.Count;
                        vertices_list.Add(p10);
                    }

                    if (vertices_list.Contains(p01))
                        v3 = vertices_list.IndexOf(p01);
                    else
                    {
                        v3 = vertices_list.Count;
                        vertices_list.Add(p01);
                    }

                    // In the top stack p0 and p11 both lie at the pole, so only the triangle v0,
                    // v2, v3 is outlined; the bottom stack does the same with v2, v0, v1. Middle
                    // cells outline two triangles split along the v1–v3 diagonal. With stacks = 1
                    // only this first branch runs.
                    if (i == 0)
                    {
                        indices_list.Add(v0);
                        indices_list.Add(v2);
                        indices_list.Add(v2);
                        indices_list.Add(v3);
                        indices_list.Add(v3);
                        indices_list.Add(v0);
                    }
                    else if (i + 1 == stacks)
                    {
                        indices_list.Add(v2);
                        indices_list.Add(v0);
                        indices_list.Add(v0);
                        indices_list.Add(v1);
                        indices_list.Add(v1);
                        indices_list.Add(v2);
                    }
                    else
                    {
                        indices_list.Add(v0);
                        indices_list.Add(v1);
                        indices_list.Add(v1);
                        indices_list.Add(v3);
                        indices_list.Add(v3);
                        indices_list.Add(v0);
                        indices_list.Add(v1);
                        indices_list.Add(v2);
                        indices_list.Add(v2);
                        indices_list.Add(v3);
                        indices_list.Add(v3);
                        indices_list.Add(v1);
                    }
                }
            }

            vertices = vertices_list.ToArray();
            indices = indices_list.ToArray();
        }

        /// <summary>
        /// Discards the incoming mesh. The vertex array holds grid_size + 1 rings of 4 · grid_size
        /// vertices from y = 0 upward, then the top face's interior points, then the bottom face's;
        /// all triangle code below depends on this order.
        /// </summary>
        public static void GetCubeSphereVertices(float radius, int grid_size, ref Mesh mesh)
        {
            mesh = new Mesh();

            // Counts each surface lattice point once: 8 corners, the interior points of the 12
            // edges, and the interior points of the 6 faces. For grid_size = 2 this is 8 + 12 + 6
            // = 26, matching 3 rings of 8 plus 2 cap points.
            int corner_vertices = 8;
            int edge_vertices = (grid_size + grid_size + grid_size - 3) * 4;
            int face_vertices = (
                (grid_size - 1) * (grid_size - 1) +
                (grid_size - 1) * (grid_size - 1) +
                (grid_size - 1) * (grid_size - 1)) * 2;

            var vertices = new Vector3[corner_vertices + edge_vertices + face_vertices];
            var normals = new Vector3[vertices.Length];

            int v = 0;

            // Each ring runs along z = 0 with x rising, along x = grid_size with z rising, along z
            // = grid_size with x falling, and along x = 0 with z falling. It stops before z = 0,
            // so a ring holds (g + 1) + g + g + (g − 1) = 4g vertices.
            for (int y = 0; y <= grid_size; y++)
            {
                // Strip around equator
                for (int x = 0; x <= grid_size; x++)
                {
                    SetVertex(v++, x, y, 0, radius, grid_size, vertices, normals);
                }

                for (int z = 1; z <= grid_size; z++)
                {
                    SetVertex(v++, grid_size, y, z, radius, grid_size, vertices, normals);
                }

                for (int x = grid_size - 1; x >= 0; x--)
                {
                    SetVertex(v++, x, y, grid_size, radius, grid_size, vertices, normals);
                }

                for (int z = grid_size - 1; z > 0; z--)
                {
                    SetVertex(v++, 0, y, z, radius, grid_size, vertices, normals);
                }
            }

            for (int z = 1; z < grid_size; z++)
            {
                for (int x = 1; x < grid_size; x++)
                {
                    SetVertex(v++, x, grid_size, z, radius, grid_size, vertices, normals);
                }
            }

            // The bottom interior points come last, which is how CreateBottomFace locates them.
            for (int z = 1; z < grid_size; z++)
            {
                for (int x = 1; x < grid_size; x++)
                {
                    SetVertex(v++, x, 0, z, radius, grid_size, vertices, normals);
                }
            }

            mesh.vertices = vertices;
            mesh.normals = normals;

            // Each array holds two opposite faces: grid_size² quads per face, 6 indices per quad.
            int[] trianglesZ = new int[(grid_size * grid_size) * 12];
            int[] trianglesX = new int[(grid_size * grid_size) * 12];
            int[] trianglesY = new int[(grid_size * grid_size) * 12];

            int ring = (grid_size + grid_size) * 2;
            int tZ = 0, tX = 0, tY = 0, v_t = 0;

            // Per row the inner loops advance v_t by 4g − 1 and the header adds 1, so each row
            // starts at its ring's first vertex and v_t + ring is the vertex above. The z sides go
            // to trianglesZ and the x sides to trianglesX.
            for (int y = 0; y < grid_size; y++, v_t++)
            {
                for (int q = 0; q < grid_size; q++, v_t++)
                {
                    tZ = SetQuad(trianglesZ, tZ, v_t, v_t + 1, v_t + ring, v_t + ring + 1);
                }

                for (int q = 0; q < grid_size; q++, v_t++)
                {
                    tX = SetQuad(trianglesX, tX, v_t, v_t + 1, v_t + ring, v_t + ring + 1);
                }

                for (int q = 0; q < grid_size; q++, v_t++)
                {
                    tZ = SetQuad(trianglesZ, tZ, v_t, v_t + 1, v_t + ring, v_t + ring + 1);
                }

                for (int q = 0; q < grid_size - 1; q++, v_t++)
                {
                    tX = SetQuad(trianglesX, tX, v_t, v_t + 1, v_t + ring, v_t + ring + 1);
                }

                // Closes the ring: the quad's right corners are the ring's first vertex (v_t −
                // ring + 1) and the one above it (v_t + 1).
                tX = SetQuad(trianglesX, tX, v_t, v_t - ring + 1, v_t + ring, v_t + 1);
            }

            tY = CreateTopFace(trianglesY, tY, ring, grid_size);
            tY = CreateBottomFace(trianglesY, tY, ring, grid_size, vertices.Length);

            var all_triangles = new List<int>();
            all_triangles.AddRange(trianglesX);
            all_triangles.AddRange(trianglesY);
            all_triangles.AddRange(trianglesZ);

            mesh.SetIndices(all_triangles.ToArray(), MeshTopology.Triangles, 0);
        }

        /// <summary>
        /// Maps lattice coordinates 0..grid_size to −1..1, centring the cube on the origin, then
        /// normalises onto the unit sphere. That direction is the normal, and it is scaled by
        /// radius for the position. For grid_size = 2, (2, 2, 2) becomes (1, 1, 1) and then about
        /// (0.577, 0.577, 0.577).
        /// </summary>
        private static void SetVertex(int i, int x, int y, int z, float radius, int grid_size, Vector3[] vertices, Vector3[] normals)
        {
            var v = new Vector3(x, y, z) * 2.0f / grid_size - Vector3.one;
            normals[i] = v.normalized;
            vertices[i] = normals[i] * radius;
        }

        /// <summary>
        /// Fills six slots from i with (v00, v01, v10) and (v10, v01, v11), which share the v01–v10
        /// diagonal. Returns the next free slot so calls can chain.
        /// </summary>
        private static int SetQuad(int[] triangles, int i, int v00, int v10, int v01, int v11)
        {
            triangles[i] = v00;
            triangles[i + 1] = triangles[i + 4] = v01;
            triangles[i + 2] = triangles[i + 3] = v10;
            triangles[i + 5] = v11;
            return i + 6;
        }

        /// <summary>
        /// Joins the last ring, which starts at ring · grid_size, to the top interior points, which
        /// start at ring · (grid_size + 1). The first row's final quad uses v + 2, the ring vertex
        /// after the x = grid_size corner.
        /// </summary>
        private static int CreateTopFace(int[] triangles, int t, int ring, int grid_size)
        {
            int v = ring * grid_size;

            for (int x = 0; x < grid_size - 1; x++, v++)
            {
                t = SetQuad(triangles, t, v, v + 1, v + ring - 1, v + ring);
            }

            t = SetQuad(triangles, t, v, v + 1, v + ring - 1, v + 2);

            // vMin walks back along the ring's x = 0 side, vMax forward along its x = grid_size
            // side, and vMid through the interior rows. Each middle row is therefore bracketed by
            // one quad on each side.
            int vMin = ring * (grid_size + 1) - 1;
            int vMid = vMin + 1;
            int vMax = v + 2;

            for (int z = 1; z < grid_size - 1; z++, vMin--, vMid++, vMax++)
            {
                t = SetQuad(triangles, t, vMin, vMid, vMin - 1, vMid + grid_size - 1);

                for (int x = 1; x < grid_size - 1; x++, vMid++)
                {
                    t = SetQuad(
                        triangles, t,
                        vMid, vMid + 1, vMid + grid_size - 1, vMid + grid_size);
                }

                t = SetQuad(triangles, t, vMid, vMax, vMid + grid_size - 1, vMax + 1);
            }

            // The last row follows the ring's z = grid_size side, which is stored with x falling,
            // so vTop counts down while vMid counts up.
            int vTop = vMin - 2;
            t = SetQuad(triangles, t, vMin, vMid, vTop + 1, vTop);

            for (int x = 1; x < grid_size - 1; x++, vTop--, vMid++)
            {
                t = SetQuad(triangles, t, vMid, vMid + 1, vTop, vTop - 1);
            }

            t = SetQuad(triangles, t, vMid, vTop - 2, vTop, vTop - 1);
            return t;
        }

        /// <summary>
        /// Mirrors CreateTopFace on ring 0 and on the bottom interior points, which start
        /// (grid_size − 1)² before the array's end. The corners are passed in a different order, so
        /// seen from one side its triangles wind opposite to the top face's.
        /// </summary>
        private static int CreateBottomFace(int[] triangles, int t, int ring, int grid_size, int vertices_length)
        {
            int v = 1;
            int vMid = vertices_length - (grid_size - 1) * (grid_size - 1);
            t = SetQuad(triangles, t, ring - 1, vMid, 0, 1);

            for (int x = 1; x < grid_size - 1; x++, v++, vMid++)
            {
                t = SetQuad(triangles, t, vMid, vMid + 1, v, v + 1);
            }

            t = SetQuad(triangles, t, vMid, v + 2, v, v + 1);

            int vMin = ring - 2;
            // Rewinds vMid past the first row's grid_size − 2 steps, so that vMid + grid_size − 1
            // reaches the next interior row.
            vMid -= grid_size - 2;
            int vMax = v + 2;

            for (int z = 1; z < grid_size - 1; z++, vMin--, vMid++, vMax++)
            {
                t = SetQuad(triangles, t, vMin, vMid + grid_size - 1, vMin + 1, vMid);

                for (int x = 1; x < grid_size - 1; x++, vMid++)
                {
                    t = SetQuad(
                        triangles, t,
                        vMid + grid_size - 1, vMid + grid_size, vMid, vMid + 1);
                }

                t = SetQuad(triangles, t, vMid + grid_size - 1, vMax + 1, vMid, vMax);
            }

            int vTop = vMin - 1;
            t = SetQuad(triangles, t, vTop + 1, vTop, vTop + 2, vMid);

            for (int x = 1; x < grid_size - 1; x++, vTop--, vMid++)
            {
                t = SetQuad(triangles, t, vTop, vTop - 1, vMid, vMid + 1);
            }

            t = SetQuad(triangles, t, vTop, vTop - 1, vMid, vTop - 2);
            return t;
        }

        /// <summary>
        /// Maps local [−0.5, 0.5] to [0, width] per axis: −0.5 gives 0, 0 gives width / 2, and 0.5
        /// gives width. VolumeToLocalPosition inverts it.
        /// </summary>
        public static Vector3 LocalToVolumePosition(Vector3 local_position, uint width, uint height, uint depth)
        {
            var volume_position = Vector3.zero;
            volume_position.x = (local_position.x + 0.5f) * width;
            volume_position.y = (local_position.y + 0.5f) * height;
            volume_position.z = (local_position.z + 0.5f) * depth;
            return volume_position;
        }

        public static Vector3 VolumeToLocalPosition(Vector3 volume_position, uint width, uint height, uint depth)
        {
            var local_position = Vector3.zero;
            local_position.x = (volume_position.x / width - 0.5f);
            local_position.y = (volume_position.y / height - 0.5f);
            local_position.z = (volume_position.z / depth - 0.5f);
            return local_position;
        }

        /// <summary>
        /// Bounds are half-open, [0, width) per axis, so a local 0.5 converted by
        /// LocalToVolumePosition is rejected. Each rejected position is logged with its limits.
        /// </summary>
        public static bool ValidVolumePosition(Vector3 volume_position, uint width, uint height, uint depth)
        {
            if(volume_position.x >= 0 && volume_position.x < width &&
                volume_position.y >= 0 && volume_position.y < height &&
                volume_position.z >= 0 && volume_position.z < depth)
            {
                return true;
            }

            Debug.Log(volume_position.x + " / " + width + "\t" + volume_position.y + " / " + height + "\t" + volume_position.z + " / " + depth);
            return false;
        }

        /// <summary>
        /// Half-open, so no value passes when minimum ≥ maximum.
        /// </summary>
        public static bool IsBetween(float value, float minimum, float maximum)
        {
            return value >= minimum && value < maximum;
        }
    }
}
