/*
 * Turns edited voxel data into the per-brick 3D textures of a rendered volume, and drives the
 * volume menu, VR controller states, room geometry and headset switching for the scene.
 * SetCroppedVolumeData builds a mask of cropped voxels per brick and packs the full volume buffer
 * into 4-byte texels. It uploads them through the native rendering plugin into whichever texture
 * set is not bound and hides untouched bricks; Swap then queues the volume, and PerformSwap
 * rebinds the brick materials. GetBrick copies one brick, with a kernel margin, out of a full
 * volume buffer, and ApplyBrick packs an edited brick back into a texture and into the full
 * buffer. The methods share _render_volumes (indexed by a handle's _system_id), the
 * _volumes_to_swap queue and the _controller_states table.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;

using Valve.VR;
using System.Runtime.InteropServices;
using UnityEngine.XR;

using Diva.Utilities;
using Diva.Volume;
using Diva.Events;
using Diva.IO;

using static Valve.VR.SteamVR_Input_Sources;


namespace Diva.Scene
{
    using Math = System.Math;
    public partial class ContextScene<T> where T : Diva.Volume.Volume
    {
        /*
        * Volume Render Control
        */       

        public int SetCroppedVolumeData(RenderResourceHandle render_resource_handle, Vector3Int[] cropped_voxels, byte[] data, uint color_index, byte[] filter = null)
        {
            // Rebuilds the textures of every brick touched by the crop from the full volume buffer
            // in data, stored x fastest, then y, then z, with the volume's channel count and
            // sample size. Voxels listed in cropped_voxels are marked inside each texel. filter,
            // when given, is indexed like data. Returns 0 on success, and the error code for a
            // missing volume or an empty crop list.
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            // figure out which bricks were modified
            if(cropped_voxels == null || cropped_voxels.Length == 0)
            {
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }
            // Maps a brick id to a brick_size³ mask in which 1 marks a cropped voxel. For example,
            // with _brick_size 64, voxel (70, 5, 130) falls in brick (1, 0, 2) at local position
            // (6, 5, 2), so mask entry 2*4096 + 5*64 + 6 = 8518 is set.
            Dictionary<uint, byte[]> modified_bricks = new Dictionary<uint,byte[]>();
            for (int i = 0; i < cropped_voxels.Length; i++)
            {
                // Integer division picks the brick on each axis, and the remainder below gives the
                // voxel's position inside that brick.
                uint brick_x_index = (uint)cropped_voxels[i].x / _brick_size;
                uint brick_y_index = (uint)cropped_voxels[i].y / _brick_size;
                uint brick_z_index = (uint)cropped_voxels[i].z / _brick_size;

                uint brick_voxel_x_index = (uint)cropped_voxels[i].x % _brick_size;
                uint brick_voxel_y_index = (uint)cropped_voxels[i].y % _brick_size;
                uint brick_voxel_z_index = (uint)cropped_voxels[i].z % _brick_size;

                // Bricks are numbered x fastest, then y, then z. With 2×2 bricks per layer, brick
                // (1, 0, 2) gets id 2*2*2 + 0 + 1 = 9, the same numbering that modified_data and
                // _brick_indices use.
                uint brick_id = brick_z_index * render_volume._y_bricks * render_volume._x_bricks + brick_y_index * render_volume._x_bricks + brick_x_index;
                uint brick_voxel_id = brick_voxel_z_index * _brick_size * _brick_size + brick_voxel_y_index * _brick_size + brick_voxel_x_index;

                // The first voxel in a brick allocates its zeroed mask. Later voxels, duplicates
                // included, only set their entry to 1 again.
                if (!modified_bricks.ContainsKey(brick_id))
                {
                    byte[] tmp_brick_data = new byte[_brick_size * _brick_size * _brick_size];
                    // brick 64 * 64 * 64
                    tmp_brick_data[brick_voxel_id] = 1;

                    modified_bricks.Add(brick_id, tmp_brick_data);
                }
                else
                {
                    modified_bricks[brick_id][brick_voxel_id] = 1;
                }
            }
            if (modified_bricks.Count == 0)
            {
                UnityEngine.Debug.Log("No bricks modified");
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            uint width = render_volume._width;
            uint height = render_volume._height;
            uint depth = render_volume._depth;

            // channel count
            int number_of_channels = (int)render_volume._number_of_channels;
            // bytes per voxel
            long bytes_per_voxel = render_volume._bits_per_sample / 8;

            // Each brick texel takes 4 bytes whatever the source format. Formats that fill fewer
            // bytes leave the rest at 0 from allocation.
            long bytes_per_pixel_render_texture = 4; // 4 in 1: high (R16 | Alpha) and low (R16 | Alpha)

            int x_bricks = (int)render_volume._x_bricks;
            int y_bricks = (int)render_volume._y_bricks;
            int z_bricks = (int)render_volume._z_bricks;

            // Holds one texel array per brick id, indexed by grid id rather than by position in
            // _brick_indices. Entries stay null for bricks that receive no data.
            byte[][] modified_data = new byte[x_bricks * y_bricks * z_bricks][];

            long brick_size = _brick_size;

            // Each destination brick holds brick_size³ texels of 4 bytes, so 64³ * 4 = 1,048,576
            // bytes for a brick size of 64.
            long old_brick_bytes_count = brick_size * brick_size * brick_size * bytes_per_pixel_render_texture;
            // Only bricks that both exist in the volume's _brick_indices and contain a cropped
            // voxel get a buffer. A cropped voxel whose brick is not listed is ignored from here
            // on.
            for (int i = 0; i < (long)render_volume._number_of_bricks; i++)
            {
                if (modified_bricks.ContainsKey(render_volume._brick_indices[i]))
                {
                    if (modified_data[render_volume._brick_indices[i]] == null)
                    {
                        // initialize brick data to 0,0,0,0
                        modified_data[render_volume._brick_indices[i]] = new byte[old_brick_bytes_count];
                    }
                }
            }

            // Counts the bricks in one z layer, used to step from one layer of bricks to the next.
            long brick_line_count = x_bricks * y_bricks;
            long brick_line_bytes_count = brick_size * bytes_per_pixel_render_texture;
            long data_line_bytes_count = (int)width * bytes_per_pixel_render_texture;
            long brick_data_line_bytes_count = render_volume._width * bytes_per_pixel_render_texture;
            // Neighbouring bricks share one voxel plane, so each brick after the first starts
            // brick_size - 1 voxels further into the volume.
            long brick_offset = 1;
            // The z loop runs over the bricks laid end to end, one extra slice per inner boundary.
            // With depth 100, brick size 64 and 2 z bricks it runs 101 times, and index 64 becomes
            // local slice 0 of the second brick, read from source slice 63 (64 - 64/64 * 1).
            long brick_line_height = render_volume._depth + brick_offset * (z_bricks - 1);
            // Same widening for rows: height plus one extra row for each boundary between y
            // bricks.
            long brick_line_count_max = render_volume._height + brick_offset * (y_bricks - 1);
            long height_size = render_volume._height;
            long inside_line_bytes_count = 0;
            
            // Picks the packing for the volume's format. Single-channel data goes into the cropped
            // and uncropped halves of each texel, or, with a filter, into a value and filter pair.
            // Multi-channel data is copied into the texel bytes. Other formats match no branch and
            // leave the bricks zeroed.
            if(render_volume._is_single_channel && filter == null)
            {
                if(bytes_per_voxel == 1)
                {
                    // Walks every destination row of every brick. brick_z_index and
                    // brick_line_index run over the widened z and y ranges, and the inner loop
                    // visits each brick along x for that row.
                    for (int brick_z_index = 0; brick_z_index < brick_line_height; brick_z_index++)
                    {
                        // Integer division by brick_size gives the brick layer, and multiplying by
                        // brick_line_count turns it into the id of that layer's first brick.
                        long brick_z_offset = brick_z_index / brick_size * brick_line_count;
                        for (int brick_line_index = 0; brick_line_index < brick_line_count_max; brick_line_index++)
                        {
                            long brick_y_offset = brick_line_index / brick_size * x_bricks;
                            long brick_index_offset = brick_z_offset + brick_y_offset;
                            // Byte offset of this row inside the destination brick: the local row
                            // times the row size plus the local slice times the slice size. Both
                            // are taken modulo brick_size, so the shared plane starts a new brick
                            // at row 0.
                            long line_offset_into_brick = (brick_line_index % brick_size) * brick_line_bytes_count + (brick_z_index % brick_size) * brick_size * brick_line_bytes_count;

                            // The first brick in a row always gets a full brick_size texels. The
                            // width of later bricks is set at the bottom of the x loop.
                            inside_line_bytes_count = brick_line_bytes_count;
                            for (int brick_x_index = 0; brick_x_index < x_bricks; brick_x_index++)
                            {
                                // Only bricks that have a destination buffer and a crop mask are
                                // filled. Others are skipped, but the row width is still advanced
                                // for the next brick.
                                if (modified_data[brick_index_offset + brick_x_index] != null
                                    && modified_bricks.ContainsKey((uint)(brick_index_offset + brick_x_index))
                                    )
                                {
                                    // offset data to the brick we are copying to
                                    long source_line_offset_into_data_buffer = (brick_z_index - brick_z_index / brick_size * brick_offset) * render_volume._height * data_line_bytes_count + (brick_line_index - brick_line_index / brick_size * brick_offset) * data_line_bytes_count + brick_x_index * brick_line_bytes_count - brick_offset * brick_x_index * bytes_per_pixel_render_texture;
                                    // The source offset above is counted at 4 bytes per voxel: 4 *
                                    // (z * height * width + y * width + brick_x * (brick_size -
                                    // 1)), after removing one voxel per shared plane on each axis.
                                    // Dividing by 4 gives the voxel index for 8-bit data, and
                                    // dividing by 2 gives the first byte of a 16-bit sample.
                                    for (long bytes_count = 0; bytes_count < inside_line_bytes_count; bytes_count += 4)
                                    {
                                        // data_array length is 64*64*64 at most, we can index it directly
                                        if (modified_bricks[(uint)(brick_index_offset + brick_x_index)][(line_offset_into_brick + bytes_count) / 4] == 1)
                                        {
                                            
                                            // A cropped voxel puts its value in byte 0 and clears
                                            // byte 1, so the two halves of the texel separate
                                            // cropped from uncropped voxels.
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = data[(source_line_offset_into_data_buffer + bytes_count) / 4];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = 0;
                                        }
                                        else
                                        {
                                            // An uncropped voxel goes to byte 1 with byte 0
                                            // cleared. Bytes 2 and 3 stay 0 from allocation.
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = 0;
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = data[(source_line_offset_into_data_buffer + bytes_count) / 4];
                                        }
                                    }
                                }
                                // Sets how many bytes the next brick along x takes from this row:
                                // a full brick row or what is left of the volume row. With width
                                // 100, brick size 64 and 2 x bricks, the second brick gets
                                // min(256, 400 + 4 - 256) = 148 bytes, which is 37 texels covering
                                // source columns 63 to 99.
                                inside_line_bytes_count = Math.Min(brick_line_bytes_count, brick_data_line_bytes_count + (x_bricks - 1) * bytes_per_pixel_render_texture - brick_line_bytes_count * (brick_x_index + 1));
                            }
                        }
                    }
                }
                else if(bytes_per_voxel == 2)
                {
                    // Same walk for 16-bit samples. Each sample fills two bytes of the texel, and
                    // the source offset divided by 2 lands on the sample's first byte.
                    for (int brick_z_index = 0; brick_z_index < brick_line_height; brick_z_index++)
                    {
                        long brick_z_offset = brick_z_index / brick_size * brick_line_count;
                        for (int brick_line_index = 0; brick_line_index < brick_line_count_max; brick_line_index++)
                        {
                            long brick_y_offset = brick_line_index / brick_size * x_bricks;
                            long brick_index_offset = brick_z_offset + brick_y_offset;
                            long line_offset_into_brick = (brick_line_index % brick_size) * brick_line_bytes_count + (brick_z_index % brick_size) * brick_size * brick_line_bytes_count;

                            inside_line_bytes_count = brick_line_bytes_count;
                            for (int brick_x_index = 0; brick_x_index < x_bricks; brick_x_index++)
                            {
                                if (modified_data[brick_index_offset + brick_x_index] != null
                                    && modified_bricks.ContainsKey((uint)(brick_index_offset + brick_x_index))
                                    )
                                {
                                    // offset data to the brick we are copying to
                                    long source_line_offset_into_data_buffer = (brick_z_index - brick_z_index / brick_size * brick_offset) * render_volume._height * data_line_bytes_count + (brick_line_index - brick_line_index / brick_size * brick_offset) * data_line_bytes_count + brick_x_index * brick_line_bytes_count - brick_offset * brick_x_index * bytes_per_pixel_render_texture;
                                    for (long bytes_count = 0; bytes_count < inside_line_bytes_count; bytes_count += 4)
                                    {
                                        // data_array length is 64*64*64 at most, we can index it directly
                                        if (modified_bricks[(uint)(brick_index_offset + brick_x_index)][(line_offset_into_brick + bytes_count) / 4] == 1)
                                        {
                                            // For voxel index v the source offset is 4v, so the
                                            // sample's bytes sit at 2v and 2v + 1. A cropped voxel
                                            // writes them into texel bytes 0 and 1 and clears
                                            // bytes 2 and 3.
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = data[(source_line_offset_into_data_buffer + bytes_count) / 2];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = data[(source_line_offset_into_data_buffer + bytes_count) / 2 + 1];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 2] = 0;
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 3] = 0;
                                        }
                                        else
                                        {
                                            // An uncropped voxel clears bytes 0 and 1 and puts its
                                            // two sample bytes in 2 and 3.
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = 0;
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = 0;
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 2] = data[(source_line_offset_into_data_buffer + bytes_count) / 2];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 3] = data[(source_line_offset_into_data_buffer + bytes_count) / 2 + 1];
                                        }
                                    }
                                }
                                inside_line_bytes_count = Math.Min(brick_line_bytes_count, brick_data_line_bytes_count + (x_bricks - 1) * bytes_per_pixel_render_texture - brick_line_bytes_count * (brick_x_index + 1));
                            }
                        }
                    }
                }

                
            }
            else if (render_volume._is_single_channel && filter != null)
            {
                // With a filter only cropped voxels are written, as a value and filter pair. All
                // other texels of a modified brick stay 0 from allocation.
                if (bytes_per_voxel == 1)
                {
                    for (int brick_z_index = 0; brick_z_index < brick_line_height; brick_z_index++)
                    {
                        long brick_z_offset = brick_z_index / brick_size * brick_line_count;
                        for (int brick_line_index = 0; brick_line_index < brick_line_count_max; brick_line_index++)
                        {
                            long brick_y_offset = brick_line_index / brick_size * x_bricks;
                            long brick_index_offset = brick_z_offset + brick_y_offset;
                            long line_offset_into_brick = (brick_line_index % brick_size) * brick_line_bytes_count + (brick_z_index % brick_size) * brick_size * brick_line_bytes_count;

                            inside_line_bytes_count = brick_line_bytes_count;
                            for (int brick_x_index = 0; brick_x_index < x_bricks; brick_x_index++)
                            {
                                if (modified_data[brick_index_offset + brick_x_index] != null
                                    && modified_bricks.ContainsKey((uint)(brick_index_offset + brick_x_index))
                                    )
                                {
                                    // offset data to the brick we are copying to
                                    long source_line_offset_into_data_buffer = (brick_z_index - brick_z_index / brick_size * brick_offset) * render_volume._height * data_line_bytes_count + (brick_line_index - brick_line_index / brick_size * brick_offset) * data_line_bytes_count + brick_x_index * brick_line_bytes_count - brick_offset * brick_x_index * bytes_per_pixel_render_texture;
                                    for (long bytes_count = 0; bytes_count < inside_line_bytes_count; bytes_count += 4)
                                    {
                                        // data_array length is 64*64*64 at most, we can index it directly
                                        if (modified_bricks[(uint)(brick_index_offset + brick_x_index)][(line_offset_into_brick + bytes_count) / 4] == 1)
                                        {
                                            // Byte 0 takes the 8-bit sample and byte 1 takes the
                                            // filter byte at the same voxel index.
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = data[(source_line_offset_into_data_buffer + bytes_count) / 4];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = filter[(source_line_offset_into_data_buffer + bytes_count) / 4];
                                        }
                                    }
                                }
                                inside_line_bytes_count = Math.Min(brick_line_bytes_count, brick_data_line_bytes_count + (x_bricks - 1) * bytes_per_pixel_render_texture - brick_line_bytes_count * (brick_x_index + 1));
                            }
                        }
                    }
                }
                else if (bytes_per_voxel == 2)
                {
                    for (int brick_z_index = 0; brick_z_index < brick_line_height; brick_z_index++)
                    {
                        long brick_z_offset = brick_z_index / brick_size * brick_line_count;
                        for (int brick_line_index = 0; brick_line_index < brick_line_count_max; brick_line_index++)
                        {
                            long brick_y_offset = brick_line_index / brick_size * x_bricks;
                            long brick_index_offset = brick_z_offset + brick_y_offset;
                            long line_offset_into_brick = (brick_line_index % brick_size) * brick_line_bytes_count + (brick_z_index % brick_size) * brick_size * brick_line_bytes_count;

                            inside_line_bytes_count = brick_line_bytes_count;
                            for (int brick_x_index = 0; brick_x_index < x_bricks; brick_x_index++)
                            {
                                if (modified_data[brick_index_offset + brick_x_index] != null
                                    && modified_bricks.ContainsKey((uint)(brick_index_offset + brick_x_index))
                                    )
                                {
                                    // offset data to the brick we are copying to
                                    long source_line_offset_into_data_buffer = (brick_z_index - brick_z_index / brick_size * brick_offset) * render_volume._height * data_line_bytes_count + (brick_line_index - brick_line_index / brick_size * brick_offset) * data_line_bytes_count + brick_x_index * brick_line_bytes_count - brick_offset * brick_x_index * bytes_per_pixel_render_texture;
                                    for (long bytes_count = 0; bytes_count < inside_line_bytes_count; bytes_count += 4)
                                    {
                                        // data_array length is 64*64*64 at most, we can index it directly
                                        if (modified_bricks[(uint)(brick_index_offset + brick_x_index)][(line_offset_into_brick + bytes_count) / 4] == 1)
                                        {
                                            // Bytes 0–1 take the 16-bit sample and bytes 2–3 take
                                            // the two filter bytes at the same offset, so for
                                            // 16-bit data the filter is read with two bytes per
                                            // voxel.
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = data[(source_line_offset_into_data_buffer + bytes_count) / 2];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = data[(source_line_offset_into_data_buffer + bytes_count) / 2 + 1];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 2] = filter[(source_line_offset_into_data_buffer + bytes_count) / 2];
                                            modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 3] = filter[(source_line_offset_into_data_buffer + bytes_count) / 2 + 1];
                                        }
                                    }
                                }
                                inside_line_bytes_count = Math.Min(brick_line_bytes_count, brick_data_line_bytes_count + (x_bricks - 1) * bytes_per_pixel_render_texture - brick_line_bytes_count * (brick_x_index + 1));
                            }
                        }
                    }
                }
            }
            else if (number_of_channels == 2 && bytes_per_voxel == 1)
            {
                // Two 8-bit channels per voxel are stored next to each other. Only cropped voxels
                // are copied, into texel bytes 0 and 1.
                for (int brick_z_index = 0; brick_z_index < brick_line_height; brick_z_index++)
                {
                    long brick_z_offset = brick_z_index / brick_size * brick_line_count;
                    for (int brick_line_index = 0; brick_line_index < brick_line_count_max; brick_line_index++)
                    {
                        long brick_y_offset = brick_line_index / brick_size * x_bricks;
                        long brick_index_offset = brick_z_offset + brick_y_offset;
                        long line_offset_into_brick = (brick_line_index % brick_size) * brick_line_bytes_count + (brick_z_index % brick_size) * brick_size * brick_line_bytes_count;

                        inside_line_bytes_count = brick_line_bytes_count;
                        for (int brick_x_index = 0; brick_x_index < x_bricks; brick_x_index++)
                        {
                            if (modified_data[brick_index_offset + brick_x_index] != null
                                && modified_bricks.ContainsKey((uint)(brick_index_offset + brick_x_index))
                                )
                            {
                                // offset data to the brick we are copying to
                                long source_line_offset_into_data_buffer = (brick_z_index - brick_z_index / brick_size * brick_offset) * render_volume._height * data_line_bytes_count + (brick_line_index - brick_line_index / brick_size * brick_offset) * data_line_bytes_count + brick_x_index * brick_line_bytes_count - brick_offset * brick_x_index * bytes_per_pixel_render_texture;
                                for (long bytes_count = 0; bytes_count < inside_line_bytes_count; bytes_count += 4)
                                {
                                    // data_array length is 64*64*64 at most, we can index it directly
                                    if (modified_bricks[(uint)(brick_index_offset + brick_x_index)][(line_offset_into_brick + bytes_count) / 4] == 1)
                                    {
                                        // The source offset divided by 2 gives 2v, the first of
                                        // voxel v's two channel bytes.
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = data[(source_line_offset_into_data_buffer + bytes_count) / 2];
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = data[(source_line_offset_into_data_buffer + bytes_count) / 2 + 1];                                        
                                    }
                                }
                            }
                            inside_line_bytes_count = Math.Min(brick_line_bytes_count, brick_data_line_bytes_count + (x_bricks - 1) * bytes_per_pixel_render_texture - brick_line_bytes_count * (brick_x_index + 1));
                        }
                    }
                }
            }
            else if (number_of_channels == 3 && bytes_per_voxel == 1)
            {
                // Three-channel rows are 3 * width bytes long. The source offset is counted in
                // 3-byte steps, for example brick x 1 with brick size 64 starts at byte 3 * 63 of
                // its row.
                int data_line_byte_count_three_channel = 3 * (int)width;
                long brick_line_bytes_count_three_channel = brick_size * 3;
                for (int brick_z_index = 0; brick_z_index < brick_line_height; brick_z_index++)
                {
                    long brick_z_offset = brick_z_index / brick_size * brick_line_count;
                    for (int brick_line_index = 0; brick_line_index < brick_line_count_max; brick_line_index++)
                    {
                        long brick_y_offset = brick_line_index / brick_size * x_bricks;
                        long brick_index_offset = brick_z_offset + brick_y_offset;
                        long line_offset_into_brick = (brick_line_index % brick_size) * brick_line_bytes_count + (brick_z_index % brick_size) * brick_size * brick_line_bytes_count;

                        inside_line_bytes_count = brick_line_bytes_count;
                        for (int brick_x_index = 0; brick_x_index < x_bricks; brick_x_index++)
                        {
                            if (modified_data[brick_index_offset + brick_x_index] != null
                                && modified_bricks.ContainsKey((uint)(brick_index_offset + brick_x_index))
                                )
                            {
                                // offset data to the brick we are copying to
                                long source_line_offset_into_data_buffer = (brick_z_index - brick_z_index / brick_size * brick_offset) * render_volume._height * data_line_byte_count_three_channel + (brick_line_index - brick_line_index / brick_size * brick_offset) * data_line_byte_count_three_channel + brick_x_index * brick_line_bytes_count_three_channel - brick_offset * brick_x_index * 3;
                                // data_offset advances 3 bytes for every texel, cropped or not, so
                                // the source stays aligned with the destination's 4-byte steps.
                                uint data_offset = 0;
                                for (long bytes_count = 0; bytes_count < inside_line_bytes_count; bytes_count += bytes_per_pixel_render_texture)
                                {
                                    // data_array length is 64*64*64 at most, we can index it directly
                                    if (modified_bricks[(uint)(brick_index_offset + brick_x_index)][(line_offset_into_brick + bytes_count) / 4] == 1)
                                    {
                                        // The three channels fill texel bytes 0–2, and byte 3
                                        // stays 0.
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = data[source_line_offset_into_data_buffer + data_offset];
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = data[source_line_offset_into_data_buffer + data_offset + 1];
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 2] = data[source_line_offset_into_data_buffer + data_offset + 2];
                                    }
                                    data_offset += 3;
                                }
                            }
                            inside_line_bytes_count = Math.Min(brick_line_bytes_count, brick_data_line_bytes_count + (x_bricks - 1) * 4 - brick_line_bytes_count * (brick_x_index + 1));
                        }
                    }
                }
            }
            else if ((number_of_channels == 2 && bytes_per_voxel == 2) || (number_of_channels == 4 && bytes_per_voxel == 1) )
            {
                // Formats with exactly 4 bytes per voxel match the texel size, so source and
                // destination advance together and cropped voxels are copied byte for byte.
                for (int brick_z_index = 0; brick_z_index < brick_line_height; brick_z_index++)
                {
                    long brick_z_offset = brick_z_index / brick_size * brick_line_count;
                    for (int brick_line_index = 0; brick_line_index < brick_line_count_max; brick_line_index++)
                    {
                        long brick_y_offset = brick_line_index / brick_size * x_bricks;
                        long brick_index_offset = brick_z_offset + brick_y_offset;
                        long line_offset_into_brick = (brick_line_index % brick_size) * brick_line_bytes_count + (brick_z_index % brick_size) * brick_size * brick_line_bytes_count;

                        inside_line_bytes_count = brick_line_bytes_count;
                        for (int brick_x_index = 0; brick_x_index < x_bricks; brick_x_index++)
                        {
                            if (modified_data[brick_index_offset + brick_x_index] != null
                                && modified_bricks.ContainsKey((uint)(brick_index_offset + brick_x_index))
                                )
                            {
                                // offset data to the brick we are copying to
                                long source_line_offset_into_data_buffer = (brick_z_index - brick_z_index / brick_size * brick_offset) * render_volume._height * data_line_bytes_count + (brick_line_index - brick_line_index / brick_size * brick_offset) * data_line_bytes_count + brick_x_index * brick_line_bytes_count - brick_offset * brick_x_index * bytes_per_pixel_render_texture;
                                for (long bytes_count = 0; bytes_count < inside_line_bytes_count; bytes_count += 4)
                                {
                                    // data_array length is 64*64*64 at most, we can index it directly
                                    if (modified_bricks[(uint)(brick_index_offset + brick_x_index)][(line_offset_into_brick + bytes_count) / 4] == 1)
                                    {
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count] = data[source_line_offset_into_data_buffer + bytes_count];
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 1] = data[source_line_offset_into_data_buffer + bytes_count + 1];
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 2] = data[source_line_offset_into_data_buffer + bytes_count + 2];
                                        modified_data[brick_index_offset + brick_x_index][line_offset_into_brick + bytes_count + 3] = data[source_line_offset_into_data_buffer + bytes_count + 3];
                                    }
                                }
                            }
                            inside_line_bytes_count = Math.Min(brick_line_bytes_count, brick_data_line_bytes_count + (x_bricks - 1) * bytes_per_pixel_render_texture - brick_line_bytes_count * (brick_x_index + 1));
                        }
                    }
                }
            }

            IntPtr[] modified_texture_pointers;
            // Chooses the texture set that is not bound. Swap binds _textures when _current_buffer
            // is even and _second_textures when it is odd, so an even counter with more than one
            // buffer writes into the second set. A single-buffer volume always writes into its
            // only set.
            if (render_volume._current_buffer % 2 == 0 && render_volume._buffers > 1)
            {
                modified_texture_pointers = render_volume._second_texture_pointers;
            }
            else
            {
                modified_texture_pointers = render_volume._texture_pointers;
            }

            // apply the texels only on bricks
            for (int i = 0; i < (long)render_volume._number_of_bricks; i++)
            {
                // i is the brick's position in _brick_indices, which also indexes _bricks and the
                // texture pointers, while modified_data and the mask map are looked up by the grid
                // id stored there.
                if (modified_bricks.ContainsKey(render_volume._brick_indices[i]))
                {
                    if (modified_data[render_volume._brick_indices[i]] != null)
                    {
                        // Bricks that received crop data are made visible. Every brick not in the
                        // mask map is hidden below, so only the cropped region shows.
                        render_volume._bricks[i].SetActive(true);

                        // Pins the managed array so the native plugin reads from a fixed address.
                        // The handle is freed right after the call.
                        GCHandle data_tmp_handle = GCHandle.Alloc(modified_data[render_volume._brick_indices[i]], GCHandleType.Pinned);
                        IntPtr modified_data_pointer = data_tmp_handle.AddrOfPinnedObject();
                        // Passes the brick dimensions, a row pitch of brick_size * 4 bytes and a
                        // slice pitch of brick_size rows.
                        RenderingPlugin.Wrapper.SetTexture3DData(modified_texture_pointers[i], (int)brick_size, (int)brick_size, (int)brick_size, (int)brick_line_bytes_count, (int)brick_size * (int)brick_line_bytes_count, modified_data_pointer);
                        data_tmp_handle.Free();
                    }
                }
                else
                {
                    render_volume._bricks[i].SetActive(false);
                }
            }

            // Reports success once the upload loop ends, including for formats that matched no
            // packing branch, whose bricks were uploaded as zeros.
            return 0;
        }

        public int Swap(RenderResourceHandle render_resource_handle)
        {
            // Only queues the volume for a buffer flip and does not rebind anything. PerformSwap
            // applies the flip. Non-volume handles and missing volumes give the error code.
            if (render_resource_handle._type != RenderResourceType.Volume)
            {
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            // don't need to swap anything if there is only one buffer
            if (render_volume._buffers == 1)
            {
                return 0;
            }

            // apply swap after gpu operations are performed
            if (_volumes_to_swap.Contains(render_volume))
            {
                return 0;
            }

            // A volume already in the queue is not added again, so several uploads before one
            // PerformSwap still flip the buffers only once.
            _volumes_to_swap.Add(render_volume);
            return 0;
        }
       
        private int Get3DTexturePool(uint bits_per_sample, uint channels, out Texture3DPool pool)
        {
            // Returns the 32-bit pool whatever sample size or channel count is passed, with result
            // 0.
            pool = _32bit_texture_pool;
            return 0;
        }
     

        public void PerformSwap()
        {
            // Walks the queue backwards so RemoveAt(i) never shifts an entry that has not been
            // visited yet, and the queue is empty afterwards.
            for (int i = _volumes_to_swap.Count - 1; i >= 0; i--)
            {
                Swap(_volumes_to_swap[i]);
                _volumes_to_swap.RemoveAt(i);
            }
        }

        private int Swap(RenderVolume<T> render_volume)
        {
            // A single-buffer volume has nothing to flip.
            if (render_volume._buffers == 1)
            {
                return 0;
            }

            // Only the parity of the counter matters. It is a ushort, so 65535 wraps to 0, which
            // still alternates odd to even.
            ushort current_buffer = render_volume._current_buffer;
            uint number_of_bricks = render_volume._number_of_bricks;

            // swap
            current_buffer++;

            Texture3D[] next_textures;
            // After the increment, an even counter binds the primary set and an odd counter binds
            // the second set, the opposite of the set SetCroppedVolumeData writes to.
            if (current_buffer % 2 == 0)
            {
                next_textures = render_volume._textures;
            }
            else
            {
                next_textures = render_volume._second_textures;
            }

            for (uint brick_index = 0; brick_index < number_of_bricks; brick_index++)
            {
                // Rebinds each brick's material to the newly chosen texture, using the same brick
                // position index as the texture arrays.
                render_volume._materials[(int)brick_index].SetTexture(Constants.SHADER_ID_VOLUME_TEX, next_textures[(int)brick_index]);
            }

            // The counter is stored only after every material is rebound, and later uploads read
            // it to pick the back set.
            render_volume._current_buffer = current_buffer;

            return 0;
        }

        public bool IsSingleChannel(RenderResourceHandle render_resource_handle)
        {
            return _render_volumes[render_resource_handle._system_id]._is_single_channel;
        }

        public uint[] GetBrickIndices(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> volume = _render_volumes[render_resource_handle._system_id];
            if (volume == null)
            {
                UnityEngine.Debug.Log("Invalid volume");
                return null;
            }
            // Returns the volume's own array, not a copy, so changes made by the caller reach the
            // volume. A missing volume gives null.
            return volume._brick_indices;
        }

        public uint GetNumberOfBricks(RenderResourceHandle render_resource_handle)
        {
            // A missing volume gives 0, the same as a volume with no bricks.
            RenderVolume<T> volume = _render_volumes[render_resource_handle._system_id];
            if (volume == null)
            {
                UnityEngine.Debug.Log("Invalid volume");
                return 0;
            }
            return volume._number_of_bricks;
        }

        public int GetBrick(RenderResourceHandle render_resource_handle, int index, byte[] data, ref byte[] brick_data)
        {
            // Copies the brick at position index in _brick_indices out of the full volume buffer
            // data into a new brick_data array. The brick is padded on every side by
            // Constants.KERNEL_OFFSET voxels taken from its neighbours. Padding that falls outside
            // the volume stays 0.
            RenderVolume<T> volume = _render_volumes[render_resource_handle._system_id];
            if (volume == null)
            {
                UnityEngine.Debug.Log("Invalid volume");
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            if (index >= volume._number_of_bricks)
            {
                UnityEngine.Debug.Log("Invalid brick index");
                return (int)ErrorCode.DIVA_INVALID_BRICK_INDEX;
            }

            int OFFSET = Constants.KERNEL_OFFSET;
            int BRICK_OFFSET = 1;
            int brick_size = (int)_brick_size;

            int x_bricks_count = (int)volume._x_bricks;
            int y_bricks_count = (int)volume._y_bricks;
            int z_bricks_count = (int)volume._z_bricks;

            // width height depth
            int width = (int)volume._width;
            int height = (int)volume._height;
            int depth = (int)volume._depth;

            // The entry at index is the brick's grid id, which is broken into x, y and z brick
            // coordinates below.
            uint brick_id = volume._brick_indices[index];

            // x varies fastest, then y, then z. With 2×2 bricks per layer, id 5 gives x = 5 % 2 =
            // 1, y = 5 / 2 % 2 = 0, z = 5 / 4 = 1.
            int narrowed_brick_id_x = (int)brick_id % x_bricks_count;
            int narrowed_brick_id_y = (int)brick_id / x_bricks_count % y_bricks_count;
            int narrowed_brick_id_z = (int)(brick_id / (y_bricks_count * x_bricks_count));

            int byte_per_voxel = (int)volume._bits_per_sample / 8;

            // The padded brick is brick_size + 2 * OFFSET voxels on each side, and brick_data is
            // reallocated on every call with that size cubed times the bytes per voxel.
            int brick_width_with_offset = brick_size + 2 * OFFSET;
            brick_data = new byte[brick_width_with_offset * brick_width_with_offset * brick_width_with_offset * byte_per_voxel];

            int copy_length = 0;
            int brick_width_in_byte = brick_width_with_offset * byte_per_voxel;

            for (int brick_z = -OFFSET; brick_z < brick_size + OFFSET; brick_z++)
            {
                for (int brick_y = -OFFSET; brick_y < brick_size + OFFSET; brick_y++)
                {
                    // The padded slice index becomes a volume slice: local position plus brick_z *
                    // (brick_size - 1), because neighbouring bricks share one plane. For brick z 1
                    // with brick size 64, local 0 reads slice 63.
                    int id_z = brick_z - narrowed_brick_id_z * BRICK_OFFSET + narrowed_brick_id_z * brick_size;
                    int id_y = brick_y - narrowed_brick_id_y * BRICK_OFFSET + narrowed_brick_id_y * brick_size;

                    // Padded rows or slices that fall outside the volume are skipped and stay
                    // zero.
                    if (id_z < depth &&
                        id_z >= 0 &&
                        id_y < height &&
                        id_y >= 0)
                    {
                        int destination_byte = ((brick_z + OFFSET) * brick_width_with_offset * brick_width_with_offset + (brick_y + OFFSET) * brick_width_with_offset) * byte_per_voxel;
                        // The row starts OFFSET voxels before the brick's first column, which is
                        // brick_x * (brick_size - 1). For brick x 1 with brick size 64 that is
                        // column 63 - OFFSET.
                        int source_byte = (id_z * height * width + id_y * width + narrowed_brick_id_x * brick_size - OFFSET - narrowed_brick_id_x * BRICK_OFFSET) * byte_per_voxel;

                        // Copies a full padded row, or only the voxels left between the start
                        // column and the end of the volume row. With width 100 and brick x 1 that
                        // is 100 - 63 + OFFSET voxels.
                        copy_length = Math.Min(brick_width_in_byte, (width - narrowed_brick_id_x * brick_size + narrowed_brick_id_x * BRICK_OFFSET + OFFSET) * byte_per_voxel);

                        // For the first column of bricks the start would be at negative x, so both
                        // sides move forward OFFSET voxels and the copy shrinks by the same
                        // amount, leaving the left padding zero.
                        if (narrowed_brick_id_x == 0)
                        {
                            int OFFSET_OFFSET = OFFSET * byte_per_voxel; // removes the offset for the beginning at the border source
                            source_byte += OFFSET_OFFSET;
                            destination_byte += OFFSET_OFFSET;
                            copy_length -= OFFSET_OFFSET;
                        }

                        // A copy whose range falls outside either array throws ArgumentException.
                        // The error is logged with the brick position and the loop continues,
                        // leaving that row as it was.
                        try
                        {
                            Buffer.BlockCopy(data, source_byte, brick_data, destination_byte, copy_length);
                        }
                        catch (ArgumentException e)
                        {
                            UnityEngine.Debug.LogError(e + " at Brick # " + index);
                        }
                    }
                }
            }

            return (int)ErrorCode.DIVA_SUCCESS;
        }


        public int ApplyBrick(RenderResourceHandle render_resource_handle, int index, byte[] original_data, byte[] new_data, ref byte[] full_data)
        {
            // Writes an edited brick back into the texture. original_data and new_data use the
            // padded layout that GetBrick produces, with a KERNEL_OFFSET margin, and only their
            // inner brick_size³ voxels are read. Each texel pairs the original value with the new
            // one, and the new value is also stored into full_data at its place in the volume.
            RenderVolume<T> volume = _render_volumes[render_resource_handle._system_id];
            if (volume == null)
            {
                UnityEngine.Debug.Log("Invalid volume");
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            if (index >= volume._number_of_bricks)
            {
                UnityEngine.Debug.Log("Invalid brick index");
                return (int)ErrorCode.DIVA_INVALID_BRICK_INDEX;
            }
            int OFFSET = Constants.KERNEL_OFFSET;
            int BRICK_SIZE = (int)_brick_size;
            int brick_width_with_offset = BRICK_SIZE + 2 * OFFSET;
            int byte_per_voxel = (int)(volume._bits_per_sample / 8);
            // One texture row is brick_size texels of 4 bytes, passed below as the row pitch.
            int brick_4_channel_size_in_bytes = 4 * BRICK_SIZE;

            uint brick_id = volume._brick_indices[index];

            // bricks count
            int x_bricks_count = (int)volume._x_bricks;
            int y_bricks_count = (int)volume._y_bricks;

            // Grid coordinates from the brick id, as in GetBrick, for example id 5 with 2×2 bricks
            // per layer gives (1, 0, 1).
            int narrowed_brick_id_x = (int)brick_id % x_bricks_count;
            int narrowed_brick_id_y = (int)brick_id / x_bricks_count % y_bricks_count;
            int narrowed_brick_id_z = (int)brick_id / (y_bricks_count * x_bricks_count);

            // width height depth
            int width = (int)volume._width;
            int height = (int)volume._height;

            // A fresh 4-byte-per-texel brick. Bytes no branch writes stay 0, and a sample size
            // other than 8 or 16 bits uploads it all zero.
            byte[] brick_4_channel_data = new byte[4 * BRICK_SIZE * BRICK_SIZE * BRICK_SIZE];

            switch (byte_per_voxel)
            {
                case 1: //8-bit
                    // The loops cover only the inner region, skipping the OFFSET margin on each
                    // side of the padded input.
                    for (int brick_z = OFFSET; brick_z < brick_width_with_offset - OFFSET; brick_z++)
                    {
                        for (int brick_y = OFFSET; brick_y < brick_width_with_offset - OFFSET; brick_y++)
                        {
                            for (int brick_x = OFFSET; brick_x < brick_width_with_offset - OFFSET; brick_x++)
                            {
                                // The destination index drops the margin to get unpadded local
                                // coordinates, while the source index keeps it and uses the padded
                                // row and slice widths.
                                int dst_buffer_index = (brick_z - OFFSET) * (BRICK_SIZE * BRICK_SIZE) + (brick_y - OFFSET) * BRICK_SIZE + (brick_x - OFFSET);
                                int src_buffer_index = brick_z * (brick_width_with_offset * brick_width_with_offset) + brick_y * brick_width_with_offset + brick_x;
                                // For 8-bit data, byte 0 holds the original value and byte 1 holds
                                // the new one.
                                brick_4_channel_data[4 * dst_buffer_index] = original_data[src_buffer_index];
                                brick_4_channel_data[4 * dst_buffer_index + 1] = new_data[src_buffer_index];
                                // The position in the full volume moves brick_size - 1 voxels per
                                // brick on each axis, matching the shared planes. For example,
                                // local x 0 of brick x 1 with brick size 64 lands in column 63.
                                int full_data_index = (brick_z - OFFSET + narrowed_brick_id_z * (BRICK_SIZE - 1)) * (height * width) + (brick_y - OFFSET + narrowed_brick_id_y * (BRICK_SIZE - 1)) * width + (brick_x - OFFSET + narrowed_brick_id_x * (BRICK_SIZE - 1));
                                // Indexes at or past the end of full_data are skipped rather than
                                // written.
                                if (full_data_index < full_data.Length)
                                {
                                    full_data[full_data_index] = new_data[src_buffer_index];
                                }
                            }
                        }
                    }
                    break;
                case 2: //16-bit
                    for (int brick_z = OFFSET; brick_z < brick_width_with_offset - OFFSET; brick_z++)
                    {
                        for (int brick_y = OFFSET; brick_y < brick_width_with_offset - OFFSET; brick_y++)
                        {
                            for (int brick_x = OFFSET; brick_x < brick_width_with_offset - OFFSET; brick_x++)
                            {
                                int dst_buffer_index = (brick_z - OFFSET) * (BRICK_SIZE * BRICK_SIZE) + (brick_y - OFFSET) * BRICK_SIZE + (brick_x - OFFSET);
                                int src_buffer_index = brick_z * (brick_width_with_offset * brick_width_with_offset) + brick_y * brick_width_with_offset + brick_x;

                                // For 16-bit data the original sample's two bytes are copied
                                // unchanged into texel bytes 0 and 1.
                                brick_4_channel_data[4 * dst_buffer_index] = original_data[2 * src_buffer_index];
                                brick_4_channel_data[4 * dst_buffer_index + 1] = original_data[2 * src_buffer_index + 1];

                                // new_data has one byte per voxel even here. Multiplying by 256
                                // moves it into the high byte, so 0x7F becomes 0x7F00, giving byte
                                // 0x00 in texel byte 2 and 0x7F in texel byte 3.
                                int high_channel = (int)new_data[src_buffer_index] * 256;

                                byte high_channel_1 = (byte)(high_channel & 0xFF);
                                byte high_channel_2 = (byte)((high_channel & 0xFF00) >> 8);

                                brick_4_channel_data[4 * dst_buffer_index + 2] = high_channel_1;
                                brick_4_channel_data[4 * dst_buffer_index + 3] = high_channel_2;

                                int full_data_index = (brick_z - OFFSET + narrowed_brick_id_z * (BRICK_SIZE - 1)) * (height * width) + (brick_y - OFFSET + narrowed_brick_id_y * (BRICK_SIZE - 1)) * width + (brick_x - OFFSET + narrowed_brick_id_x * (BRICK_SIZE - 1));
                                // full_data holds two bytes per voxel, so the voxel index is
                                // doubled, and a pair that would run past the end is skipped.
                                if (2 * full_data_index + 1 < full_data.Length)
                                {
                                    full_data[2 * full_data_index] = high_channel_1;
                                    full_data[2 * full_data_index + 1] = high_channel_2;
                                }
                            }
                        }
                    }
                    break;
            }

            // apply data to current brick            
            IntPtr brick_index_pointer = volume._texture_pointers[index];

            // Uploads into _texture_pointers[index], the primary texture set, whatever
            // _current_buffer says, using the same pinning and pitches as SetCroppedVolumeData.
            GCHandle data_tmp_handle = GCHandle.Alloc(brick_4_channel_data, GCHandleType.Pinned);
            IntPtr brick_4_channel_ptr = data_tmp_handle.AddrOfPinnedObject();

            RenderingPlugin.Wrapper.SetTexture3DData(brick_index_pointer, BRICK_SIZE, BRICK_SIZE, BRICK_SIZE, brick_4_channel_size_in_bytes, BRICK_SIZE * brick_4_channel_size_in_bytes, brick_4_channel_ptr);
            data_tmp_handle.Free();

            return (int)ErrorCode.DIVA_SUCCESS;
        }

        public int GetControllerInfoRelativeToVolume(RenderResourceHandle volume, uint controller_index, ref ControllerInfo info)
        {
            return (int)ErrorCode.DIVA_SUCCESS;
        }

        public GameObject GetGo(RenderResourceHandle volume)
        {
            // Returns the volume's surrounding box object, or null for a handle that is not a
            // volume or has no volume behind it.
            if (volume._type != RenderResourceType.Volume)
            {
                return null;
            }

            RenderVolume<T> render_volume = _render_volumes[volume._system_id];
            if (render_volume == null)
            {
                return null;
            }
            return render_volume._surrounding_box;
        }

        public void DeactivateAllButtons(RenderResourceHandle volume)
        {
            // Handles that are not volumes, and missing volumes, are ignored.
            if (volume._type != RenderResourceType.Volume)
            {
                return;
            }

            RenderVolume<T> render_volume = _render_volumes[volume._system_id];
            if (render_volume == null)
            {
                return;
            }

            // Every tool of every manager is turned off for this volume first. The menu below is
            // then cleared so buttons and rows match the disabled tools.
            _view_manager.DisableClipper(render_volume);
            _view_manager.DisableBasicClipper(render_volume);
            _view_manager.DisableFlashlight(render_volume);
            _view_manager.DisableSampler(render_volume);
            _view_manager.DisableBasicSampler(render_volume);
            _view_manager.DisableProjections(render_volume);

            _measure_manager.DisableCounter(render_volume);
            _measure_manager.DisableRuler(render_volume);
            _measure_manager.DisableVolumetry(render_volume);
            _measure_manager.DisableTrajectorySelector(render_volume);

            _interact_manager.DisableCropper(render_volume);
            _interact_manager.DisableTagger(render_volume);
            _interact_manager.DisableSelector(render_volume);

            _film_manager.DisablePlayer(render_volume);
            _film_manager.DisableSpline(render_volume);

            _volume_menu.DisableAllButtons();

            _volume_menu.DeactivateRow("View");
            _volume_menu.DeactivateRow("Measure");
            _volume_menu.DeactivateRow("Interact");
            _volume_menu.DeactivateRow("File");
            _volume_menu.DeactivateRow("Film");
        }

        public void DeactivateVolumeMenuButton(string button)
        {
            _volume_menu.DeactivateVolumeMenuButton(button);
        }

        public void ActivateVolumeMenuButton(string button)
        {
            _volume_menu.ActivateVolumeMenuButton(button);
        }

        public int GetControllerTouchpadPosition(uint controller_index, ref Vector2 axes)
        {
            return (int)ErrorCode.DIVA_SUCCESS;
        }

        public void DisableRoom()
        {
            // Only the floor collider is turned off, and the room's renderers stay as they are.
            _floor.GetComponent<MeshCollider>().enabled = false;
        }

        public void DisableRoomRenderer()
        {
            // GetComponentsInChildren without includeInactive returns renderers on _room and its
            // active descendants only, so renderers on inactive children keep their setting.
            foreach (MeshRenderer mesh_renderer in _room.GetComponentsInChildren<MeshRenderer>())
            {
                mesh_renderer.enabled = false;
            }
        }

        public void EnableRoom()
        {
            // Re-enables only the floor collider. Renderers hidden by DisableRoomRenderer are not
            // turned back on here.
            _floor.GetComponent<MeshCollider>().enabled = true;
        }

        public int EnableVRFunction(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, ControllerState controller_state)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            // Forwards the state to the default, film, view, interact and measure managers in that
            // order. A missing volume returns the error code before any manager is called.
            _default_manager.EnableState(render_volume, controller_state);
            _film_manager.EnableState(render_volume, controller_state);
            _view_manager.EnableState(render_volume, controller_state);
            _interact_manager.EnableState(render_volume, controller_state);
            _measure_manager.EnableState(render_volume, controller_state);

            return (int)ErrorCode.DIVA_SUCCESS;
        }

        public int DisableVRFunction(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, ControllerState controller_state)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return (int)ErrorCode.DIVA_ERROR_CODE;
            }

            // Same manager order as EnableVRFunction, with each manager told to leave the state.
            _default_manager.DisableState(render_volume, controller_state);
            _film_manager.DisableState(render_volume, controller_state);
            _view_manager.DisableState(render_volume, controller_state);
            _interact_manager.DisableState(render_volume, controller_state);
            _measure_manager.DisableState(render_volume, controller_state);

            return (int)ErrorCode.DIVA_SUCCESS;
        }

        private int EnableVRState(SteamVR_Input_Sources steam_vr_input_source, RenderResourceHandle render_resource_handle, System.Object parameters, ControllerState controller_state)
        {
            // Turns the tool on, then lights its menu button through the state's _callback_name,
            // then records the state as enabled in _controller_states.
            EnableVRFunction(render_resource_handle, steam_vr_input_source, controller_state); // enable function
            ActivateVolumeMenuButton(_controller_states[controller_state]._callback_name); // button appearance

            _controller_states[controller_state]._enabled = true;

            return (int)ErrorCode.DIVA_SUCCESS;
        }

        private int DisableVRState(SteamVR_Input_Sources steam_vr_input_source, RenderResourceHandle render_resource_handle,
          System.Object parameters,  ControllerState controller_state)
        {
            // The mirror of EnableVRState: tool off, button dimmed, and the state's _enabled flag
            // cleared.
            DisableVRFunction(render_resource_handle, steam_vr_input_source, controller_state); // disable function
            DeactivateVolumeMenuButton(_controller_states[controller_state]._callback_name); // button appearance

            _controller_states[controller_state]._enabled = false;

            return (int)ErrorCode.DIVA_SUCCESS;
        }

        private void OnPassiveVRFunctionPressed(SteamVR_Input_Sources steam_vr_input_source, T volume, System.Object parameters)
        {
            // Toggles a passive tool from the callback passed in parameters. An enabled callback
            // is disabled and the hand's passive callback is cleared, otherwise it is enabled and
            // installed as the passive callback.
            ControllerCallback callback = (ControllerCallback)parameters;
            if (callback._enabled)
            {
                callback.OnStateDisable(steam_vr_input_source, volume._render_resource_handle, null, callback._controller_state);
                // release controller callback
                SetControllerPassiveCallback(steam_vr_input_source, null);

            }
            else
            {
                callback.OnStateEnable(steam_vr_input_source, volume._render_resource_handle, null, callback._controller_state);
                SetControllerPassiveCallback(steam_vr_input_source, callback);
            }           
        }

        public void DisableAllVRStates()
        {

            // For every volume slot, each controller state is disabled on both hands. Afterwards
            // both hands fall back to the Default state.
            for (int i = 0; i < _render_volumes.Count; i++)
            {
                for (int j = 0; j < _controller_states.Count; j++)
                {
                    // The state loop counts from 0 to the number of entries and casts each count
                    // to ControllerState. Only states whose numeric value is below that count and
                    // that are present in the table are visited, and null volume slots are
                    // skipped.
                    if (_controller_states.ContainsKey((ControllerState)j) && _render_volumes[i] != null)
                    {
                        _controller_states[(ControllerState)j].OnStateDisable(SteamVR_Input_Sources.LeftHand, _render_volumes[i]._external_id._render_resource_handle, null, (ControllerState)j);
                        _controller_states[(ControllerState)j].OnStateDisable(SteamVR_Input_Sources.RightHand, _render_volumes[i]._external_id._render_resource_handle, null, (ControllerState)j);
                    }
                }
            }
            // reset controller callbacks
            SetControllerCallback(SteamVR_Input_Sources.LeftHand, _controller_states[ControllerState.Default]);
            SetControllerCallback(SteamVR_Input_Sources.RightHand, _controller_states[ControllerState.Default]);

        }

        /*
        Set a masterr controller if a controller is an end-effector (e.g., a camera rig or base station)
        See SteamVR_Input_Sources for enumeration
        */
        public void SetMasterController(Enum steamvr_input_source)
        {
            // Does nothing unless VR is enabled.
            if (Globals.IsVREnabled())
            {
                SteamVR_Input_Sources master = (SteamVR_Input_Sources)steamvr_input_source;
                _controller_interaction_manager.SetMasterController(master);
                // The new master takes the default state, the other hand the scaler.
                SetControllerCallback(master, _controller_states[ControllerState.Default]);
                // Only a left-hand master gives the right hand the scaler. Any other source,
                // including RightHand, makes the left hand the scaler.
                SetControllerScalerCallback(master == SteamVR_Input_Sources.LeftHand ? SteamVR_Input_Sources.RightHand : SteamVR_Input_Sources.LeftHand, _scaler_vr_controller_state);
            }
        }


        private void RelayEnableEvent()
        {
            // XR and SteamVR are switched on before the VR scene is built, and the indicator and
            // the OnVREnabled notification follow once setup has run.
            XRSettings.enabled = true;
            SteamVR.enabled = true;

            SetupVRScene();
            DesktopInterfaceEvents.ToggleVRIndicatorEvent(true);

            OnVREnabled();
        }

        private void RelayDisableEvent()
        {
            // Runtime shutdown and hiding the rig happen only when a camera rig exists. The menu
            // and the indicator are updated in every case.
            if (_steamvr_camera_rig_gameobject != null)
            {
                SteamVR.enabled = false;
                XRSettings.enabled = false;
                SteamVR.SafeDispose();
                _steamvr_camera_rig_gameobject.SetActive(false);
            }

            _volume_menu.Disable();
            DesktopInterfaceEvents.ToggleVRIndicatorEvent(false);

            if (OnVRDisabled != null)
            {
                OnVRDisabled();
            }
        }


        public bool SteamVRActive()
        {
            // Reports false when there is no rig. Otherwise it returns the rig's own active flag,
            // which ignores whether its parents are active.
            if (_steamvr_camera_rig_gameobject == null)
                return false;

            return _steamvr_camera_rig_gameobject.activeSelf;

        }

        private VRHeadsetName GetVRHeadsetName()
        {
            // A null model becomes an empty string, which matches no keyword and gives Unknown.
            string headset_name = (XRDevice.model != null) ? XRDevice.model : "";
            // Upper-casing makes the keyword checks below case-insensitive.
            headset_name = headset_name.ToUpper();

            // Prioritize more specific names
            if (headset_name.Contains("VIVE") && headset_name.Contains("PRO") && headset_name.Contains("EYE"))
                return VRHeadsetName.HTCViveProEye;
            // The exclusions on the second and third keywords keep these checks from overlapping,
            // so the more specific model names win.
            if (headset_name.Contains("VIVE") && headset_name.Contains("PRO") && !headset_name.Contains("EYE"))
                return VRHeadsetName.HTCVivePro;
            if (headset_name.Contains("VIVE") && !headset_name.Contains("PRO") && !headset_name.Contains("EYE"))
                return VRHeadsetName.HTCVive;
            // Requires both the vendor keyword and the model keyword, and anything that matches
            // none of these checks gives Unknown.
            if (headset_name.Contains("OCULUS") && headset_name.Contains("QUEST"))
                return VRHeadsetName.OculusQuest;
            if (headset_name.Contains("OCULUS") && headset_name.Contains("RIFT"))
                return VRHeadsetName.OculusRift;
            // otherwise
            return VRHeadsetName.Unknown;
        }
    }
}
