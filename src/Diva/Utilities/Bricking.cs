/* Bricking.cs
 * 
 * Provides information and utilities to support bricking of
 * volumetric datasets.
 */
using System;

using UnityEngine;

namespace Diva.Utilities
{
    public static class Bricking
    {
        /* The BrickInfo structure determines
         * how many bricks are in the dataset
         */
        public struct BrickInfo {
            /// <summary>
            /// Brick counts per axis, rounded up so a partial brick at the far edge still counts.
            /// </summary>
            public uint _x_bricks;
            public uint _y_bricks;
            public uint _z_bricks;
            public uint _brick_size;        // 64 by default
            public uint _brick_overlap;     // 0 by default
        };

        /* Delegated functions required to create bricking information.
         * 
         * Bricking information is used to create bricks, which is a component
         * of our SSBO data packing algorithm.
         */
        public static int ComputeBrickInformation(uint width, uint height, uint depth, ref BrickInfo info) {
            // Fixed 64-voxel bricks without overlap; e.g. width 130 gives 3 x-bricks.
            uint brick_size = 64;

            info._x_bricks = (uint)System.Math.Ceiling((float)width / brick_size);
            info._y_bricks = (uint)System.Math.Ceiling((float)height / brick_size);
            info._z_bricks = (uint)System.Math.Ceiling((float)depth / brick_size);
            info._brick_size = brick_size;
            
            return 0;
        }

        public static int ComputeBrickInformationWithOverlap(uint width, uint height, uint depth, uint brick_size, uint brick_overlap, ref BrickInfo info) {
            // The total width should be INCREASED by the overlap for every segment, 
            // minus the overlap for the initial range
            uint initial_segments = (uint)System.Math.Ceiling((float)width / brick_size);
            // Each internal boundary repeats brick_overlap voxels. Example: width 128, brick 64,
            // overlap 8 gives 2 segments, padded width 136, so 3 bricks.
            width += brick_overlap * (initial_segments - 1);
            info._x_bricks = (uint)System.Math.Ceiling((float)width / brick_size);

            uint y_segments = (uint)System.Math.Ceiling((float)height / brick_size);
            height += brick_overlap * (y_segments - 1);
            info._y_bricks = (uint)System.Math.Ceiling((float)height / brick_size);

            uint z_segments = (uint)System.Math.Ceiling((float)depth / brick_size);
            depth += brick_overlap * (z_segments - 1);
            info._z_bricks = (uint)System.Math.Ceiling((float)depth / brick_size);
            info._brick_size = brick_size;
            info._brick_overlap = brick_overlap;

            return 0;
        }
    }
}
