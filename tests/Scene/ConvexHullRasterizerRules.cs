using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Diva.Scene.Interact.Cropper;
using UnityEngine;
using Xunit;

namespace Tests.Scene
{
    public class ConvexHullRasterizerRules
    {
        // The eight corners of a cube from a to b in voxel units of a 10x10x10 volume, in local space.
        private static ConvexHullData Cube(float a, float b) => new ConvexHullData
        {
            _local_positions = (from x in new[] { a, b } from y in new[] { a, b } from z in new[] { a, b }
                                select new Vector3(x / 10 - 0.5f, y / 10 - 0.5f, z / 10 - 0.5f)).ToList()
        };

        [Fact]
        public void TakesTheVoxelsWhoseCentresAreInAnyHullOfFourOrMorePoints()
        {
            // Label 0's faces pass through voxel centres, which count as inside; label 1 has too few
            // points; label 2 overlaps label 0 in 2x2x2 voxels, which are listed once.
            ConvexHullData[] hulls = { Cube(2.5f, 5.5f), new ConvexHullData { _local_positions = Cube(0, 9)._local_positions.Take(3).ToList() }, Cube(4, 8) };
            List<Vector3Int> voxels = new List<Vector3Int> { new Vector3Int(9, 9, 9) };
            ConvexHullRasterizer rasterizer = new ConvexHullRasterizer(ref voxels, hulls, 10, 10, 10);
            rasterizer.Start();
            for (int i = 0; i < 500 && rasterizer.ThreadRunning(); i++) Thread.Sleep(10);

            Assert.False(rasterizer.ThreadRunning());
            Assert.Equal(64 + 64 - 8, voxels.Distinct().Count());
            Assert.Equal(voxels.Count, voxels.Distinct().Count());
            Assert.Contains(new Vector3Int(2, 2, 2), voxels);
            Assert.Contains(new Vector3Int(7, 7, 7), voxels);
            Assert.DoesNotContain(new Vector3Int(6, 2, 2), voxels);
            Assert.DoesNotContain(new Vector3Int(9, 9, 9), voxels);
        }
    }
}
