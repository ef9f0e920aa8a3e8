/*
 * Runs on a worker thread to split one flat volume buffer into cube-shaped bricks and upload each
 * brick to a native 3D texture. The constructor only captures arguments. Run gives a
 * four-bytes-per-texel buffer to each brick listed in the brick index array, walks every row of
 * the overlap-padded volume, and copies each row segment into the bricks it crosses, using a
 * branch chosen by channel count and sample width. It then pins each buffer, hands it to the
 * rendering plugin, raises the completion callback with the resource handle and frame number, and
 * stops itself.
 */
using System;

namespace Diva.Scene.Volume
{
    using System.Runtime.InteropServices;

    using UnityEngine;

    using Diva.Events;
    using Diva.Volume;

    public class SetVolume : RunnableThread
    {
        byte[] _data;
        uint _width, _height, _depth, _bits_per_sample, _number_of_channels, _number_of_bricks, _render_overlap;
        GameObject[] _bricks;
        int _brick_size;
        uint _x_bricks, _y_bricks, _z_bricks;
        uint[] _brick_indices;
        bool _is_single_channel;
        ushort _current_buffer;
        uint _buffers;
        IntPtr[] _texture_pointers, _second_texture_pointers;
        private RenderResourceHandle _render_resource_handle;
        private uint _current_frame;

        RenderResourceHandleUintEventHandler _volume_set;

        public SetVolume(byte[] data, uint width, uint height, uint depth, uint bits_per_sample, uint number_of_channels, uint number_of_bricks, uint render_overlap, GameObject[] bricks, int brick_size, uint x_bricks, uint y_bricks, uint z_bricks, uint[] brick_indices, bool is_single_channel, ushort current_buffer, uint buffers, IntPtr[] texture_pointers, IntPtr[] second_texture_pointers, uint current_frame, RenderResourceHandle render_resource_handle, RenderResourceHandleUintEventHandler volume_set)
        {
            _data = data;
            _width = width;
            _height = height;
            _depth = depth;
            _bits_per_sample = bits_per_sample;
            _number_of_channels = number_of_channels;
            _number_of_bricks = number_of_bricks;
            _render_overlap = render_overlap;
            _bricks = bricks;
            _brick_size = brick_size;
            _x_bricks = x_bricks;
            _y_bricks = y_bricks;
            _z_bricks = z_bricks;
            _brick_indices = brick_indices;
            _is_single_channel = is_single_channel;
            _current_buffer = current_buffer;
            _buffers = buffers;
            _texture_pointers = texture_pointers;
            _second_texture_pointers = second_texture_pointers;
            _volume_set = volume_set;
            _current_frame = current_frame;
            _render_resource_handle = render_resource_handle;
        }

        /// <summary>
        /// Returns the running flag kept by the RunnableThread base, so callers can poll the
        /// thread's state.
        /// </summary>
        public bool ThreadRunning()
        {
            return _running;
        }

        protected override void Run()
        {
            int number_of_channels = (int)_number_of_channels;
            // Integer division, so 16 bits gives 2 and 8 gives 1; the result picks the copy branch
            // below.
            long bytes_per_voxel_read = _bits_per_sample / 8;
            // Destination texels are four bytes whatever the source format; bytes a branch does
            // not write stay zero, since new byte arrays start zeroed.
            long bytes_per_voxel = 4;
            long x = _x_bricks;
            long y = _y_bricks;
            long z = _z_bricks;
            // One slot per brick of the full x*y*z grid, addressed as zb*x*y + yb*x + xb; only
            // bricks named in _brick_indices get a buffer, and every copy loop skips the null
            // ones.
            byte[][] segmented_data = new byte[x * y * z][];
            long brick_side = _brick_size;
            // Bytes in one brick buffer: a 32-texel side gives 32*32*32*4 = 131072.
            long brick_side3_bytes = brick_side * brick_side * brick_side * bytes_per_voxel;

            // Uses the first _number_of_bricks entries of _brick_indices; the upload loop below
            // walks the same entries in the same order.
            for (int brick = 0; brick < _number_of_bricks; brick++)
            {
                segmented_data[_brick_indices[brick]] = new byte[brick_side3_bytes];
            }

            // index_xy is bricks per z layer, index_x the bytes in one brick row, and size_x the
            // bytes in one source row at four bytes per texel.
            long index_xy = x * y;
            long index_x = brick_side * bytes_per_voxel;
            long size_x = _width * bytes_per_voxel;
            long overlap = (long)_render_overlap;
            // Padded extents: each inner brick boundary reads overlap slices or rows again, so
            // depth 100 with overlap 2 and 4 z bricks gives 100 + 2*3 = 106 slices to walk.
            long size_z = _depth + overlap * (z - 1);
            long size_y = _height + overlap * (y - 1);
            // Used as the number of source rows per slice when a z coordinate is turned into a
            // source offset.
            long size_x_without_overlap = _height;

            long current_index = 0;

            // Single-channel data is split by sample width; then come two-channel 8-bit,
            // three-channel 8-bit, and everything else is copied as four-byte texels. A
            // single-channel volume whose sample width is neither one nor two bytes copies
            // nothing, so its bricks upload as zeros.
            if (_is_single_channel)
            {
                if (bytes_per_voxel_read == 1)
                {
                    for (long image_z = 0; image_z < size_z; image_z++)
                    {
                        // Brick layer for this padded slice; with a 32-texel side, image_z 40
                        // falls in layer 1.
                        long z_base_index = (image_z / brick_side) * index_xy;

                        for (long image_y = 0; image_y < size_y; image_y++)
                        {
                            long y_base_index = (image_y / brick_side) * x;

                            long brick_index = z_base_index + y_base_index;

                            // Offsets inside the brick: row within the brick times one brick row's
                            // bytes, plus slice within the brick times one brick slice's bytes.
                            long brick_y_index = (image_y % brick_side) * index_x;
                            long brick_z_index = (image_z % brick_side) * (brick_side * index_x);

                            // Each brick boundary already crossed pulls the coordinate back by
                            // overlap. With side 32 and overlap 2, padded slice 32 reads source
                            // slice 30, so brick 1 repeats slices 30 and 31, which brick 0 also
                            // read; y works the same way.
                            long source_index_xy_without_overlap = (image_z - image_z / brick_side * overlap) * size_x_without_overlap * size_x + (image_y - image_y / brick_side * overlap) * size_x;

                            // The leftmost brick of a row takes a full brick row, or the whole row when it is shorter.
                            current_index = Math.Min(index_x, size_x);

                            for (long brick_x = 0; brick_x < x; brick_x++)
                            {
                                // Bricks outside the listed set have no buffer, but current_index
                                // still advances after them, so later bricks get the right length.
                                if (segmented_data[brick_index + brick_x] != null)
                                {
                                    // Each brick starts overlap texels before the previous brick's
                                    // end: brick_x 1 with side 32 and overlap 2 starts at byte 128
                                    // - 8 = 120, which is texel 30.
                                    long source_index_xyz = source_index_xy_without_overlap + brick_x * index_x - overlap * brick_x * bytes_per_voxel;

                                    // n steps by two through four-byte texel offsets, and the
                                    // source offset is a multiple of four, so dividing by four
                                    // maps both n = 4k and n = 4k + 2 to source byte k; each
                                    // source byte lands in texel bytes 0 and 2.
                                    for (long n = 0; n < current_index; n += 2)
                                    {
                                        segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n] = _data[(source_index_xyz + n) / 4];
                                    }
                                }

                                // Length for the next brick is the rest of a row widened by one
                                // texel per inner boundary, capped at one brick row. With width
                                // 100, side 32 and 4 x bricks the lengths are 128, 128, 128, then
                                // 400 + 12 - 384 = 28 bytes, which is seven texels.
                                current_index = Math.Min(index_x, size_x + ((long)x - 1) * bytes_per_voxel - index_x * (brick_x + 1));
                            }
                        }
                    }
                }
                else if (bytes_per_voxel_read == 2)
                {
                    // Each 16-bit sample fills bytes 0 and 1 of its texel; halving the four-byte
                    // offset gives the two-byte source offset, so texel k reads source bytes 2k
                    // and 2k + 1 past the halved row start.
                    for (long image_z = 0; image_z < size_z; image_z++)
                    {
                        long z_base_index = (image_z / brick_side) * index_xy;

                        for (long image_y = 0; image_y < size_y; image_y++)
                        {
                            long y_base_index = (image_y / brick_side) * x;

                            long brick_index = z_base_index + y_base_index;

                            long brick_y_index = (image_y % brick_side) * index_x;
                            long brick_z_index = (image_z % brick_side) * (brick_side * index_x);

                            long source_index_xy_without_overlap = (image_z - image_z / brick_side * overlap) * size_x_without_overlap * size_x + (image_y - image_y / brick_side * overlap) * size_x;

                            current_index = Math.Min(index_x, size_x);

                            for (long brick_x = 0; brick_x < x; brick_x++)
                            {
                                if (segmented_data[brick_index + brick_x] != null)
                                {
                                    long source_index_xyz = source_index_xy_without_overlap + brick_x * index_x - overlap * brick_x * bytes_per_voxel;

                                    for (long n = 0; n < current_index; n += 4)
                                    {
                                        segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n] = _data[(source_index_xyz + n) / 2];
                                        segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n + 1] = _data[(source_index_xyz + n) / 2 + 1];
                                    }
                                }

                                current_index = Math.Min(index_x, size_x + ((long)x - 1) * bytes_per_voxel - index_x * (brick_x + 1));
                            }
                        }
                    }
                }
            }
            else if (number_of_channels == 2 && bytes_per_voxel_read == 1)
            {
                // Two 8-bit channels per texel use the same two-bytes-into-four spread as 16-bit
                // single-channel data.
                for (long image_z = 0; image_z < size_z; image_z++)
                {
                    long z_base_index = (image_z / brick_side) * index_xy;

                    for (long image_y = 0; image_y < size_y; image_y++)
                    {
                        long y_base_index = (image_y / brick_side) * x;

                        long brick_index = z_base_index + y_base_index;

                        long brick_y_index = (image_y % brick_side) * index_x;
                        long brick_z_index = (image_z % brick_side) * (brick_side * index_x);

                        long source_index_xy_without_overlap = (image_z - image_z / brick_side * overlap) * size_x_without_overlap * size_x + (image_y - image_y / brick_side * overlap) * size_x;

                        current_index = Math.Min(index_x, size_x);

                        for (long brick_x = 0; brick_x < x; brick_x++)
                        {
                            if (segmented_data[brick_index + brick_x] != null)
                            {
                                long source_index_xyz = source_index_xy_without_overlap + brick_x * index_x - overlap * brick_x * bytes_per_voxel;

                                for (long n = 0; n < current_index; n += 4)
                                {
                                    segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n] = _data[(source_index_xyz + n) / 2];
                                    segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n + 1] = _data[(source_index_xyz + n) / 2 + 1];
                                }
                            }

                            current_index = Math.Min(index_x, size_x + ((long)x - 1) * bytes_per_voxel - index_x * (brick_x + 1));
                        }
                    }
                }
            }
            else if (number_of_channels == 3 && bytes_per_voxel_read == 1) // pad rgb
            {
                // Source texels here are three bytes wide, so source offsets use these widths,
                // while destination offsets keep four bytes per texel.
                long rgb_size_x = _width * 3;
                long rgb_index_x = brick_side * 3;

                for (long image_z = 0; image_z < size_z; image_z++)
                {
                    long z_base_index = (image_z / brick_side) * index_xy;

                    for (long image_y = 0; image_y < size_y; image_y++)
                    {
                        long y_base_index = (image_y / brick_side) * x;

                        long brick_index = z_base_index + y_base_index;

                        long brick_y_index = (image_y % brick_side) * index_x;
                        long brick_z_index = (image_z % brick_side) * (brick_side * index_x);

                        // Same overlap arithmetic as the other branches, but in three-byte source
                        // rows.
                        long source_index_xy_without_overlap = (image_z - image_z / brick_side * overlap) * size_x_without_overlap * rgb_size_x + (image_y - image_y / brick_side * overlap) * rgb_size_x;

                        current_index = Math.Min(index_x, size_x);

                        for (long brick_x = 0; brick_x < x; brick_x++)
                        {
                            if (segmented_data[brick_index + brick_x] != null)
                            {
                                // m walks the source three bytes per texel while n walks the
                                // destination four, so each texel's fourth byte stays zero.
                                long source_index_xyz = source_index_xy_without_overlap + brick_x * rgb_index_x - overlap * brick_x * 3;
                                uint m = 0;

                                for (long n = 0; n < current_index; n += 4)
                                {
                                    segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n] = _data[source_index_xyz + m];
                                    segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n + 1] = _data[source_index_xyz + m + 1];
                                    segmented_data[brick_index + brick_x][brick_y_index + brick_z_index + n + 2] = _data[source_index_xyz + m + 2];
                                    m += 3;
                                }
                            }

                            // The literal 4 equals bytes_per_voxel, so the same rule for the last
                            // brick's length applies.
                            current_index = Math.Min(index_x, size_x + ((long)x - 1) * 4 - index_x * (brick_x + 1));
                        }
                    }
                }
            }
            else
            {
                // All remaining formats are taken as already four bytes per texel, so each row
                // segment goes over in one block copy.
                for (long image_z = 0; image_z < size_z; image_z++)
                {
                    long z_base_index = (image_z / brick_side) * index_xy;

                    for (long image_y = 0; image_y < size_y; image_y++)
                    {
                        long y_base_index = (image_y / brick_side) * x;

                        long brick_index = z_base_index + y_base_index;

                        long brick_y_index = (image_y % brick_side) * index_x;
                        long brick_z_index = (image_z % brick_side) * (brick_side * index_x);

                        long source_index_xy_without_overlap = (image_z - image_z / brick_side * overlap) * size_x_without_overlap * size_x + (image_y - image_y / brick_side * overlap) * size_x;

                        current_index = Math.Min(index_x, size_x);

                        for (long brick_x = 0; brick_x < x; brick_x++)
                        {
                            if (segmented_data[brick_index + brick_x] != null)
                            {
                                long source_index_xyz = source_index_xy_without_overlap + brick_x * index_x - overlap * brick_x * bytes_per_voxel;

                                // Offsets and length are cast to int, so the volume's byte size
                                // must stay within int range; BlockCopy throws if a range runs
                                // past either array.
                                Buffer.BlockCopy(_data, (int)source_index_xyz, segmented_data[brick_index + brick_x], (int)brick_y_index + (int)brick_z_index, (int)current_index);
                            }

                            current_index = Math.Min(index_x, size_x + ((long)x - 1) * bytes_per_voxel - index_x * (brick_x + 1));
                        }
                    }
                }
            }

            IntPtr[] texture_pointers;

            // With more than one buffer, even buffer numbers upload to the second texture set and
            // odd ones to the first: buffer 0 of 2 goes to the second set, buffer 1 to the first.
            // With a single buffer the first set is always used.
            if (_current_buffer % 2 == 0 && _buffers > 1)
            {
                texture_pointers = _second_texture_pointers;
            }
            else
            {
                texture_pointers = _texture_pointers;
            }

            for (int i = 0; i < _number_of_bricks; i++)
            {
                // Pinning stops the garbage collector from moving the array while native code
                // reads it through the raw pointer; the handle is freed as soon as the call
                // returns.
                GCHandle pinned_array = GCHandle.Alloc(segmented_data[_brick_indices[i]], GCHandleType.Pinned);
                IntPtr pointer = pinned_array.AddrOfPinnedObject();

                // Row pitch is one brick row in bytes and slice pitch one brick slice, matching
                // the buffer layout; texture_pointers[i] pairs with the brick at
                // _brick_indices[i].
                RenderingPlugin.Wrapper.SetTexture3DData(texture_pointers[i], (int)brick_side, (int)brick_side, (int)brick_side, (int)brick_side * (int)bytes_per_voxel, (int)brick_side * (int)brick_side * (int)bytes_per_voxel, pointer);

                pinned_array.Free();
            }


            // The callback is optional; it receives the handle and frame number captured at
            // construction.
            if (_volume_set != null)
            {
                _volume_set(_render_resource_handle, _current_frame);
            }

            // Stops the thread once the upload and the callback are done.
            this.Stop();
        }
    }
}
