/*
 * Turns raw volume samples into a grid of overlapping cubic bricks drawn as pooled Unity objects.
 * It also finds, shows, hides, moves, rotates and tears down the render resources named by a
 * RenderResourceHandle. CreateRenderVolume checks the format and copies the data into per-brick
 * buffers that use a four-byte voxel. It then drops the bricks that are mostly outside the volume
 * or hold no sample above a threshold. After that it reserves game objects and textures from the
 * pools, uploads the kept bricks through the native rendering plugin and adds the result to
 * _render_volumes, whose list index becomes the handle's _system_id. DestroyRenderVolume gives
 * back the same pool entries, and the small accessors all resolve the handle through
 * GetRenderResourceGameObject and return 0 on success or -1 on failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Diva.Utilities;
using static Diva.Utilities.Bricking;
using Diva.Export;
using Diva.Volume;
using Diva.Scene.Volume;

namespace Diva.Scene
{
    using Math = System.Math;
    public partial class ContextScene<T> where T:Diva.Volume.Volume
    {
        /// <summary>
        /// Maps a handle's type to the list of game objects that holds resources of that type. Only
        /// VR_DUMMY has such a list. Every other type, Volume included, gets null and -1, so
        /// callers must check the return value before they touch objects.
        /// </summary>
        int GetTableAndArray(RenderResourceHandle render_resource_handle, out List<GameObject> objects)
        {
            switch (render_resource_handle._type)
            {
                case RenderResourceType.VR_DUMMY:
                    objects = _vr_render_dummy;
                    return 0;

                default:
                    objects = null;
                    return -1;
            }
        }

        /// <summary>
        /// Resolves a handle to the GameObject that stands for it. A Volume handle gives the parent
        /// object of that volume, which is the root that the bricks and the surrounding box are
        /// built under. Other types are looked up in the list from GetTableAndArray. Every enable,
        /// disable, move, tether and rotate method below goes through this lookup and passes on its
        /// -1.
        /// </summary>
        public int GetRenderResourceGameObject(RenderResourceHandle render_resource_handle, out GameObject gameobject)
        {
            // A Volume handle whose id is not below the list count does not fail here. It falls
            // through to GetTableAndArray, whose default case returns -1.
            if(render_resource_handle._type == RenderResourceType.Volume && 
               render_resource_handle._system_id < _render_volumes.Count)
            {
                RenderVolume<T> volume = _render_volumes[render_resource_handle._system_id];

                // An entry that is null gives -1, so callers never receive a null object together
                // with a success code.
                if(volume == null)
                {
                    gameobject = null;
                    return -1;
                }

                // The parent object is what gets enabled, moved or rotated, and its children
                // follow it through the transform hierarchy.
                gameobject = volume._parent;

                return 0;
            }

            List<GameObject> objects;

            if(GetTableAndArray(render_resource_handle, out objects) < 0)
            {
                gameobject = null;
                return -1;
            }

            // The id is used as the list index just as given.
            GameObject go = objects[render_resource_handle._system_id];
            if(go == null)
            {
                gameobject = null;
                return -1;
            }

            gameobject = go;
            return 0;
        }

        /// <summary>
        /// Builds a bricked render volume from width*height*depth voxels and fills in the handle.
        /// data is read as packed scanlines of bytes_per_sample*channels bytes per voxel, x
        /// fastest, then y, then z. Every brick buffer stores four bytes per voxel whatever the
        /// input format is. Accepted inputs are 1 to 4 channels at 8 bits, or 1 to 2 channels at 16
        /// bits. Any other input logs an error and returns -1 before any pool is touched. On
        /// success the handle gets type Volume and the index the volume takes in _render_volumes,
        /// and 0 is returned.
        /// </summary>
        public int CreateRenderVolume(uint width, 
                                      uint height, 
                                      uint depth, 
                                      float unit_width, 
                                      float unit_height, 
                                      float unit_depth, 
                                      uint channels,
                                      uint number_of_frames, 
                                      uint bits_per_sample, 
                                      T external_id, 
                                      byte[] data,
                                      Export.VisualizationParameters visualization_parameters,
                                      ref RenderResourceHandle render_resource_handle)
        {
            if(channels < 1 || channels > 4)
            {
                Debug.LogError("Invalid number of channels: " + channels);
                return -1;
            }

            // 8-bit and 16-bit share one case body. At 16 bits a voxel of one or two samples fits
            // the four-byte slot, and three or four samples would not.
            switch(bits_per_sample)
            {
                case 8:
                case 16:
                    if(bits_per_sample == 16 && channels != 1 && channels != 2)
                    {
                        Debug.LogError("Multi channel 16 bits stacks are not supported.");
                        return -1;
                    }

                    RenderVolume<T> render_volume = new RenderVolume<T>();
                    render_volume._external_id = external_id;

                    BrickInfo brick_info = new BrickInfo();
                    // Brick counts per axis come from the dimensions, _brick_size and
                    // _brick_render_overlap. The copy loops below build their own one-voxel
                    // overlap from remaining_volume_width.
                    ComputeBrickInformationWithOverlap(width, height, depth, _brick_size, _brick_render_overlap, ref brick_info);

                    uint x_bricks = brick_info._x_bricks;
                    uint y_bricks = brick_info._y_bricks;
                    uint z_bricks = brick_info._z_bricks;

                    // Brick index = z*x_bricks*y_bricks + y*x_bricks + x. The copy loops, the
                    // selection pass and the position code all use this order.
                    uint number_of_bricks = x_bricks * y_bricks * z_bricks;

                    // One channel is stored as two. The texture pool lookup, the shader index and
                    // the number of 1D transfer-function textures all use this aligned count.
                    uint aligned_channels = channels == 1 ? 2 : channels;

                    long bytes_per_sample = bits_per_sample / 8;

                    // Add padding
                    long bytes_per_voxel = 4;

                    byte[][] arrays = new byte[number_of_bricks][];

                    // Each brick buffer holds _brick_size cubed voxels at four bytes each. For a
                    // brick size of 32 that is 32768 voxels and 131072 bytes. A buffer is
                    // allocated for every brick in the grid before any brick is dropped.
                    long brick_size_3D = _brick_size * _brick_size * _brick_size;

                    long brick_array_length = brick_size_3D * bytes_per_voxel;

                    for(int ii = 0; ii < number_of_bricks; ++ii)
                    {
                        arrays[ii] = new byte[brick_array_length];
                    }

                    // brick_increment is the number of bricks in one z layer. brick_row_length is
                    // the byte length of one brick row. scanline_length is one source row
                    // expressed in four-byte units, so source offsets can be worked out in the
                    // same units as brick offsets and then scaled down for each format.
                    int brick_increment = (int)(x_bricks * y_bricks);
                    long brick_row_length = _brick_size * bytes_per_voxel;
                    int scanline_length = (int)(width * bytes_per_voxel);

                    // This is the overlap in voxels. Each brick after the first along an axis
                    // starts on the last voxel plane of the brick before it.
                    long remaining_volume_width = 1;


                    // The z and y extents add one repeated plane per inner brick boundary. With
                    // depth 7, a brick size of 4 and 2 z bricks, zz runs 0..7. zz = 4 opens brick
                    // 1 and reads source plane 4 - 1 = 3, the same plane brick 0 ended on.
                    long z_multiplier = (int)depth + remaining_volume_width * ((int)z_bricks - 1);
                    long y_multiplier = (int)height + remaining_volume_width * ((int)y_bricks - 1);
                    // height_scanlines counts source rows per plane, so the plane stride in the
                    // init offsets below is height*scanline_length.
                    long height_scanlines = height;
                    long remaining_data_width = 0;

                    // brick_consumed_length adds up how many brick bytes each brick received from
                    // the source. The selection pass uses it to find bricks that lie mostly
                    // outside the volume. valid_consumption flags a brick as soon as one of its
                    // samples goes above threshold.
                    long[] brick_consumed_length = new long[number_of_bricks];
                    bool[] valid_consumption = new bool[number_of_bricks];
                    // The value a sample must exceed for its brick to count as holding data. 8-bit
                    // and 16-bit samples use separate values.
                    int threshold = bits_per_sample == 8 ? 12 : 3276;

                    // All format branches walk the same brick-side grid. zz and yy run over the
                    // overlapped plane and row counts, xx runs over the bricks of one brick row,
                    // and kk runs over the bytes of one brick row. The branches differ only in how
                    // the source bytes are found and copied.
                    if(channels == 1)
                    {
                        if(bits_per_sample == 8)
                        {
                            for(long zz = 0; zz < z_multiplier; zz++)
                            {
                                // t is the index of the first brick in this z layer. s adds the y
                                // row of bricks, so cc is the brick for xx = 0 and cc + xx is the
                                // brick being written.
                                long t = (zz / _brick_size) * brick_increment;
                            
                                for(long yy = 0; yy < y_multiplier; yy++)
                                {
                                    long s = (yy / _brick_size) * x_bricks;

                                    long cc = t + s;
                                    // bb is the byte offset of this row inside the brick buffer:
                                    // (yy mod size) rows plus (zz mod size) slices. With size 4,
                                    // yy = 5 and zz = 2 this gives 1*16 + 2*4*16 = 144.
                                    long bb = yy % _brick_size * brick_row_length + zz % _brick_size * _brick_size * brick_row_length;

                                    // The first brick of a row takes a full brick row, unless the
                                    // whole scanline is shorter.
                                    remaining_data_width = Math.Min(brick_row_length, scanline_length);

                                    for(long xx = 0; xx < x_bricks; xx++)
                                    {
                                        // Counts the bytes this brick gets for this row. Parts of
                                        // a brick that lie past the volume edge never receive
                                        // bytes, which keeps their fraction low.
                                        brick_consumed_length[cc + xx] += remaining_data_width;

                                        // init is the source offset in four-byte units. It is
                                        // built from the overlap-corrected plane and row, plus xx
                                        // brick rows, minus xx voxels, so brick xx starts on the
                                        // last voxel of brick xx-1. With size 4, brick 1 starts at
                                        // 16 - 4 = 12, which is voxel 3.
                                        long init = (zz - zz / _brick_size * remaining_volume_width) * 
                                                    height_scanlines * 
                                                    scanline_length +
                                                    (yy - yy / _brick_size * remaining_volume_width) * scanline_length +
                                                     xx * brick_row_length - 
                                                    remaining_volume_width * xx * bytes_per_voxel;

                                        for(long kk = 0; kk < remaining_data_width; kk += bytes_per_voxel)
                                        {
                                            // Dividing by four turns the four-byte offset back
                                            // into the one-byte-per-voxel source index. The sample
                                            // goes into byte 0 of its slot.
                                            byte data_point = data[(init + kk) / bytes_per_voxel];

                                            arrays[cc + xx][bb + kk] = data_point;

                                            // A brick is flagged once and stays flagged. Later
                                            // samples only skip the test.
                                            if(!valid_consumption[cc + xx] && data_point > threshold)
                                            {
                                                valid_consumption[cc + xx] = true;
                                            }
                                        }

                                        // The width for the next brick is what is left of the
                                        // overlapped scanline after xx+1 bricks, capped at one
                                        // brick row. With width 6, size 4 and 2 bricks: scanline
                                        // 24, brick 0 takes 16 bytes, then min(16, 24 + 4 - 16) =
                                        // 12, so brick 1 gets voxels 3, 4 and 5.
                                        remaining_data_width = Math.Min(brick_row_length, 
                                                                        scanline_length + (long)(x_bricks - 1) * 
                                                                                         bytes_per_voxel - 
                                                                                         brick_row_length * 
                                                                                         (xx + 1));
                                    }
                                }
                            }
                        }
                        else if(bits_per_sample == 16)
                        {
                            for(long zz = 0; zz < z_multiplier; zz++)
                            {
                                long t = (zz / _brick_size) * brick_increment;
                            
                                for(long yy = 0; yy < y_multiplier; yy++)
                                {
                                    long s = (yy / _brick_size) * x_bricks;

                                    long cc = t + s;
                                    long bb = yy % _brick_size * brick_row_length + zz % _brick_size * _brick_size * brick_row_length;

                                    remaining_data_width = Math.Min(brick_row_length, scanline_length);

                                    for(long xx = 0; xx < x_bricks; xx++)
                                    {
                                        brick_consumed_length[cc + xx] += remaining_data_width;

                                        long init = (zz - zz / _brick_size * remaining_volume_width) * 
                                                    height_scanlines * scanline_length +
                                                    (yy - yy / _brick_size * remaining_volume_width) * scanline_length +
                                                    xx * brick_row_length - 
                                                    remaining_volume_width * xx * bytes_per_voxel;

                                        for(long kk = 0; kk < remaining_data_width; kk += bytes_per_voxel)
                                        {
                                            // For 16-bit samples, half of the four-byte offset is
                                            // the byte offset of the two-byte sample. Both bytes
                                            // are copied into bytes 0 and 1 of the slot.
                                            arrays[cc + xx][bb + kk] = data[(init + kk) / 2];
                                            arrays[cc + xx][bb + kk + 1] = data[(init + kk) / 2 + 1];

                                            // The sample value is put together little-endian, low
                                            // byte first, before it is compared with the 16-bit
                                            // threshold.
                                            if(!valid_consumption[cc + xx] && (data[(init + kk) / 2 + 1] << 8 | data[(init + kk) / 2]) > threshold)
                                            {
                                                valid_consumption[cc + xx] = true;
                                            }
                                        }

                                        remaining_data_width = Math.Min(brick_row_length, 
                                                                        scanline_length + (long)(x_bricks - 1) * 
                                                                        bytes_per_voxel - 
                                                                        brick_row_length * 
                                                                        (xx + 1));
                                    }
                                }
                            }
                        }
                    }
                    else if(channels == 2 && bits_per_sample == 8)
                    {
                        // Two 8-bit channels take two source bytes per voxel, so the same halving
                        // of the four-byte offset finds them. They fill bytes 0 and 1 of the slot.
                        for(long zz = 0; zz < z_multiplier; zz++)
                        {
                            long t = (zz / _brick_size) * brick_increment;
                        
                            for(long yy = 0; yy < y_multiplier; yy++)
                            {
                                long s = (yy / _brick_size) * x_bricks;

                                long cc = t + s;
                                long bb = yy % _brick_size * brick_row_length + zz % _brick_size * _brick_size * brick_row_length;

                                remaining_data_width = Math.Min(brick_row_length, scanline_length);

                                for(long xx = 0; xx < x_bricks; xx++)
                                {
                                    brick_consumed_length[cc + xx] += remaining_data_width;

                                    long init = (zz - zz / _brick_size * remaining_volume_width) * 
                                                height_scanlines * 
                                                scanline_length +
                                                (yy - yy / _brick_size * remaining_volume_width) * scanline_length +
                                                xx * brick_row_length - 
                                                remaining_volume_width * xx * bytes_per_voxel;

                                    for(long kk = 0; kk < remaining_data_width; kk += bytes_per_voxel)
                                    {
                                        byte data_point_1 = data[(init + kk) / 2];
                                        byte data_point_2 = data[(init + kk) / 2 + 1];

                                        arrays[cc + xx][bb + kk] = data_point_1;
                                        arrays[cc + xx][bb + kk + 1] = data_point_2;

                                        // The voxel counts as data when either channel is above
                                        // the threshold.
                                        if(!valid_consumption[cc + xx] && (data_point_1 > threshold || 
                                                                           data_point_2 > threshold))
                                        {
                                            valid_consumption[cc + xx] = true;
                                        }
                                    }

                                    remaining_data_width = Math.Min(brick_row_length, 
                                                                    scanline_length + 
                                                                    (long)(x_bricks - 1) * 
                                                                    bytes_per_voxel - 
                                                                    brick_row_length * 
                                                                    (xx + 1));
                                }
                            }
                        }
                    }
                    else if(channels == 3 && bits_per_sample == 8)
                    {
                        // Three-channel sources have three bytes per voxel, so this branch works
                        // in real source bytes. scanline_length_with_alpha is one source row and
                        // bytes_per_sample_multiple is one brick row in the source.
                        int scanline_length_with_alpha = 3 * (int)width;
                        long bytes_per_sample_multiple = _brick_size * 3;

                        for(long zz = 0; zz < z_multiplier; zz++)
                        {
                            long t = (zz / _brick_size) * brick_increment;
                        
                            for(long yy = 0; yy < y_multiplier; yy++)
                            {
                                long s = (yy / _brick_size) * x_bricks;

                                long cc = t + s;
                                long bb = yy % _brick_size * brick_row_length + zz % _brick_size * _brick_size * brick_row_length;

                                remaining_data_width = Math.Min(brick_row_length, scanline_length);

                                for(long xx = 0; xx < x_bricks; xx++)
                                {
                                    brick_consumed_length[cc + xx] += remaining_data_width;

                                    // The source offset here is in bytes. Each earlier brick pulls
                                    // the start back three bytes, which is one voxel of overlap.
                                    long init = (zz - zz / _brick_size * remaining_volume_width) * 
                                                height_scanlines * 
                                                scanline_length_with_alpha +
                                                (yy - yy / _brick_size * remaining_volume_width) * 
                                                scanline_length_with_alpha +
                                                 xx * bytes_per_sample_multiple - 
                                                 remaining_volume_width * xx * 3;

                                    long offset = 0;

                                    // kk steps four bytes in the brick while offset steps three in
                                    // the source. Byte 3 of every slot stays zero.
                                    for(long kk = 0; kk < remaining_data_width; kk += 4)
                                    {
                                        byte data_point_1 = data[init + offset];
                                        byte data_point_2 = data[init + offset + 1];
                                        byte data_point_3 = data[init + offset + 2];

                                        arrays[cc + xx][bb + kk] = data_point_1;
                                        arrays[cc + xx][bb + kk + 1] = data_point_2;
                                        arrays[cc + xx][bb + kk + 2] = data_point_3;

                                        if(!valid_consumption[cc + xx] && (data_point_1 > threshold || 
                                                                           data_point_2 > threshold ||
                                                                           data_point_3 > threshold))
                                        {
                                            valid_consumption[cc + xx] = true;
                                        }

                                        offset += 3;
                                    }

                                    // The remaining width is still measured in four-byte brick
                                    // units, using the same formula as the other branches.
                                    remaining_data_width = Math.Min(brick_row_length, 
                                            scanline_length + (long)((x_bricks - 1) * 4) - brick_row_length * (xx + 1));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached for 4-channel 8-bit and 2-channel 16-bit input. Both already
                        // have four source bytes per voxel, so a source row matches a brick row
                        // and is copied whole. No flags are set here, and the selection pass scans
                        // these buffers instead.
                        for(long zz = 0; zz < z_multiplier; zz++)
                        {
                            long t = (zz / _brick_size) * brick_increment;
                        
                            for(long yy = 0; yy < y_multiplier; yy++)
                            {
                                long s = (yy / _brick_size) * x_bricks;

                                long cc = t + s;
                                long bb = yy % _brick_size * brick_row_length + 
                                          zz % _brick_size * _brick_size * brick_row_length;

                                remaining_data_width = Math.Min(brick_row_length, scanline_length);

                                for(long xx = 0; xx < x_bricks; xx++)
                                {
                                    brick_consumed_length[cc + xx] += remaining_data_width;

                                    long init = (zz - zz / _brick_size * remaining_volume_width) * 
                                                height_scanlines * 
                                                scanline_length +
                                                (yy - yy / _brick_size * remaining_volume_width) * 
                                                scanline_length +
                                                xx * brick_row_length - 
                                                remaining_volume_width * xx * bytes_per_voxel;

                                    // Buffer.BlockCopy takes byte offsets and a byte count as int,
                                    // so init and bb are narrowed here.
                                    Buffer.BlockCopy(data, (int)init, arrays[cc + xx], (int)bb, (int)remaining_data_width);

                                    remaining_data_width = Math.Min(brick_row_length, 
                                                                    scanline_length + 
                                                                    (long)(x_bricks - 1) * 
                                                                    bytes_per_voxel - 
                                                                    brick_row_length * 
                                                                    (xx + 1));
                                }
                            }
                        }
                    }

                    // Holds the grid indices of the bricks that are kept. Position ii in this list
                    // links each allocated object and texture to its grid brick.
                    List<uint> bricks_to_be_loaded = new List<uint>();

                    for(int i = 0; i < number_of_bricks; ++i)
                    {
                        // Volumes with more than one frame keep every brick and skip both the fill
                        // test and the data test.
                        if(number_of_frames != 1)
                        {
                            bricks_to_be_loaded.Add((uint)i);
                            continue;
                        }
                        
                        bool discard_brick = false;

                        // Bricks that are mostly outside the volume are dropped: their buffer is
                        // released.
                        if((float)brick_consumed_length[i] / (float)brick_array_length < 
                           _fill_threshold_percentage)
                        {
                            // A brick that got 32768 of 131072 bytes has fraction 0.25, and it is
                            // dropped when _fill_threshold_percentage is above 0.25.
                            discard_brick = true;
                            arrays[i] = null;
                        }
                        else if(channels == 1)
                        {
                            // Single-channel bricks use the flag set during the copy. Bricks
                            // without it are released.
                            if(valid_consumption[i])
                            {
                                bricks_to_be_loaded.Add((uint)i);
                            }
                            else
                            {
                                arrays[i] = null;
                            }
                        }
                        else
                        {
                            // Multi-channel bricks start marked for discard and are kept at the
                            // first value above threshold. At 8 bits every byte is tested, zero
                            // padding included. At 16 bits each little-endian two-byte word is
                            // tested.
                            discard_brick = true;
                            if(bits_per_sample == 8)
                            {
                                for(int jj = 0; jj < brick_array_length; ++jj)
                                {
                                    if(arrays[i][jj] > threshold)
                                    {
                                        discard_brick = false;
                                        break;
                                    }
                                }
                            }
                            else if(bits_per_sample == 16)
                            {
                                for(int jj = 0; jj < brick_array_length; jj += 2)
                                {
                                    if((arrays[i][jj + 1] << 8 | arrays[i][jj]) > threshold)
                                    {
                                        discard_brick = false;
                                        break;
                                    }
                                }
                            }

                            if(discard_brick)
                            {
                                arrays[i] = null;
                            }
                            else if(!discard_brick)
                            {
                                bricks_to_be_loaded.Add((uint)i);
                            }
                        }
                    }

                    // Only kept bricks get game objects, textures and materials from here on.
                    uint actual_number_of_bricks = (uint)bricks_to_be_loaded.Count;

                    Debug.Log(actual_number_of_bricks + " / " + number_of_bricks);

                    // All capacity checks run before any allocation, so a failure returns -1
                    // without holding pool entries. The two extra game objects are the volume
                    // parent and the surrounding box.
                    if(!_go_pool.HasSpace(actual_number_of_bricks + 2))
                    {
                        Debug.LogError("Not enough game objects in pool!");
                        return -1;
                    }

                    Texture3DPool volume_texture_pool;

                    // Textures are picked by bit depth and aligned channel count, so
                    // single-channel volumes use the two-channel pool.
                    if(Get3DTexturePool(bits_per_sample, aligned_channels, out volume_texture_pool) == -1)
                    {
                        Debug.LogError("Could not select texture pool for volume with bits_per_sample=" + 
                                       bits_per_sample + " and " + channels + " channels");
                        return -1;
                    }

                    // Volumes with more than one frame get two textures per brick, which serve as
                    // double buffers.
                    uint number_of_buffers = number_of_frames != 1 ? (uint)2 : (uint)1;

                    if(!volume_texture_pool.HasSpace(actual_number_of_bricks * number_of_buffers))
                    {
                        Debug.LogError("Not enough volume textures in pool! " + 
                                       actual_number_of_bricks + " : " + number_of_buffers);
                        return -1;
                    }

                    // Needs one 1D transfer-function texture per aligned channel plus one 2D
                    // texture.
                    if(!_transfer_function_texture_pool.HasSpace(aligned_channels + 1))
                    {
                        Debug.LogError("Not enough transfer function textures in pool!");
                        return -1;
                    }

                    GameObjectReference volume_game_object_reference = new GameObjectReference();
                    _go_pool.Allocate(ref volume_game_object_reference);

                    GameObject volume_go;
                    _go_pool.GetObject(volume_game_object_reference, out volume_go);

                    GameObjectReference[] brick_game_object_references = new GameObjectReference[actual_number_of_bricks];
                    GameObject[] brick_game_objects = new GameObject[actual_number_of_bricks];
                    Material[] materials = new Material[actual_number_of_bricks];

                    VolumeTextureReference[] transfer_function_texture_references = new VolumeTextureReference[aligned_channels];
                    Texture2D[] unity_transfer_function_textures = new Texture2D[aligned_channels];
                    IntPtr[] transfer_function_texture_pointers = new IntPtr[aligned_channels];

                    // Native pointers of the 1D transfer-function textures are kept, so later code
                    // can write them through the plugin.
                    for(uint cc = 0; cc < aligned_channels; ++cc)
                    {
                        transfer_function_texture_references[cc] = new VolumeTextureReference();
                        _transfer_function_texture_pool.Allocate(ref transfer_function_texture_references[cc]);
                        _transfer_function_texture_pool.GetObject(transfer_function_texture_references[cc],
                                                                  out unity_transfer_function_textures[cc]);
                    
                        transfer_function_texture_pointers[cc] = unity_transfer_function_textures[cc].GetNativeTexturePtr();
                    }

                    VolumeTextureReference transfer_function_2d_channel_texture_reference = 
                                                                            new VolumeTextureReference();

                    // The pool slot is reserved and its reference kept, so DestroyRenderVolume can
                    // give it back.
                    _transfer_function_texture_pool.Allocate(ref transfer_function_2d_channel_texture_reference);

                    Texture2D transfer_function_2d_channel_texture;

                    _transfer_function_texture_pool.GetObject(transfer_function_2d_channel_texture_reference,
                                                              out transfer_function_2d_channel_texture);

                    // The texture actually used from here on is a new Texture2D of
                    // transfer-function size, which replaces the object returned by the pool.
                    transfer_function_2d_channel_texture = new Texture2D(Constants.TRANSFER_FUNCTION_WIDTH, 
                                                             Constants.TRANSFER_FUNCTION_HEIGHT);

                    // Clamp and bilinear filtering apply to this new texture.
                    transfer_function_2d_channel_texture.wrapMode = TextureWrapMode.Clamp;
                    transfer_function_2d_channel_texture.filterMode = FilterMode.Bilinear;

                    IntPtr transfer_function_2d_channel_texture_pointer = 
                                                             transfer_function_2d_channel_texture.GetNativeTexturePtr();

                    // The shader is chosen by aligned channel count: 2 gives index 0, 3 gives 1
                    // and 4 gives 2. Every 16-bit volume has an aligned count of 2 and so takes
                    // the dedicated 16-bit shader.
                    Shader shader = _shaders[aligned_channels - 2];
                    if(bits_per_sample == 16 && aligned_channels == 2)
                    {
                        shader = _16_bit_2_channels_shader;
                    }

                    float float_brick_size = (float)_brick_size_f;
                    // This is the overlap as a fraction of a brick. Bricks are unit cubes set
                    // apart by 1 minus this fraction, so shared voxel planes line up. For size 4
                    // the spacing is 0.75.
                    float volume_scale_factor = remaining_volume_width / float_brick_size;
                    // These offsets centre the brick grid on the parent's origin. With 2 bricks
                    // and size 4 the x centres are -0.5 and 0.25.
                    float cube_center_offset_x = -((float)x_bricks / 2.0f) + 0.5f;
                    float cube_center_offset_y = -((float)y_bricks / 2.0f) + 0.5f;
                    float cube_center_offset_z = -((float)z_bricks / 2.0f) + 0.5f;

                    float[] brick_positions = new float[3];
               
                    // -------------------------------------------------
                    // Distribute the volume data in the volume bricks
                    VolumeTextureReference[] volume_texture_references = 
                                             new VolumeTextureReference[actual_number_of_bricks];
                    Texture3D[] textures = new Texture3D[actual_number_of_bricks];
                    IntPtr[] texture_pointers = new IntPtr[actual_number_of_bricks];

                    VolumeTextureReference[] second_texture_references = null;
                    Texture3D[] second_textures = null;
                    IntPtr[] second_texture_pointers = null;

                    // The second texture arrays exist only for double-buffered volumes and stay
                    // null otherwise. DestroyRenderVolume checks _buffers before it reads them.
                    if(number_of_buffers > 1)
                    {
                        second_texture_references = new VolumeTextureReference[actual_number_of_bricks];
                        second_textures = new Texture3D[actual_number_of_bricks];
                        second_texture_pointers = new IntPtr[actual_number_of_bricks];
                    }

                    VolumeShaderUpdate[] volume_shaders = new VolumeShaderUpdate[actual_number_of_bricks];

                    for(int ii = 0; ii < actual_number_of_bricks; ++ii)
                    {
                        brick_game_object_references[ii] = new GameObjectReference();
                        _go_pool.Allocate(ref brick_game_object_references[ii]);

                        GameObject brick_go;
                        _go_pool.GetObject(brick_game_object_references[ii], out brick_go);

                        // Grid coordinates come from the brick index. For example, with x_bricks =
                        // 2 and y_bricks = 3, index 7 gives x = 1, y = 3 % 3 = 0 and z = 7 / 6 =
                        // 1.
                        brick_positions[0] = cube_center_offset_x + (bricks_to_be_loaded[ii] % x_bricks) * 
                                             (1 - volume_scale_factor);
                        brick_positions[1] = cube_center_offset_y + (bricks_to_be_loaded[ii] / x_bricks % y_bricks) * 
                                             (1 - volume_scale_factor);
                        brick_positions[2] = cube_center_offset_z + (bricks_to_be_loaded[ii] / 
                                             (y_bricks * x_bricks)) * (1 - volume_scale_factor);

                        uint xx = bricks_to_be_loaded[ii] % x_bricks;
                        uint yy = bricks_to_be_loaded[ii] / x_bricks % y_bricks;
                        uint zz = bricks_to_be_loaded[ii] / (y_bricks * x_bricks);

                        volume_texture_references[ii] = new VolumeTextureReference();
                        volume_texture_pool.Allocate(ref volume_texture_references[ii]);
                        volume_texture_pool.GetObject(volume_texture_references[ii], out textures[ii]);
                        texture_pointers[ii] = textures[ii].GetNativeTexturePtr();

                        if(number_of_buffers == 2)
                        {
                            second_texture_references[ii] = new VolumeTextureReference();
                            volume_texture_pool.Allocate(ref second_texture_references[ii]);
                            volume_texture_pool.GetObject(second_texture_references[ii], out second_textures[ii]);
                            second_texture_pointers[ii] = second_textures[ii].GetNativeTexturePtr();
                        }

                        // Builds each brick on the shared cube mesh with the chosen shader, its
                        // first texture, all transfer-function textures and the single-channel
                        // flag, and returns the brick's material.
                        Diva.Utilities.Volume.InitializeVolumeBrick(brick_go,
                                                              volume_go,
                                                              _cube,
                                                              shader,
                                                              brick_positions,
                                                              1.0f,
                                                              aligned_channels,
                                                              textures[ii],
                                                              unity_transfer_function_textures,
                                                              transfer_function_2d_channel_texture,
                                                              channels == 1,
                                                              visualization_parameters,
                                                              out Material material);

                        brick_go.SetActive(true);

                        brick_game_objects[ii] = brick_go;
                        materials[ii] = material;

                        // Each brick object must carry a VolumeShaderUpdate. _index holds the grid
                        // coordinates that the box-limit pass below compares against the last
                        // brick on each axis.
                        volume_shaders[ii] = brick_go.GetComponent(typeof(VolumeShaderUpdate)) as VolumeShaderUpdate;
                        volume_shaders[ii]._index = new Vector3Int((int)xx, (int)yy, (int)zz);
                    }

                    IntPtr[] native_pointers;

                    // If we have an even number that we already displayed then we write to the second buffer
                    if(render_volume._current_buffer % 2 == 0 && render_volume._buffers > 1)
                    {
                        native_pointers = second_texture_pointers;
                    }
                    else
                    {
                        native_pointers = texture_pointers;
                    }

                    for(int ii = 0; ii < actual_number_of_bricks; ++ii)
                    {
                        // Each kept buffer is pinned so its address cannot move while the plugin
                        // copies it, and the pin is freed right after. The pointer is valid only
                        // for this call.
                        var pin = System.Runtime.InteropServices.GCHandle.Alloc(arrays[bricks_to_be_loaded[ii]], 
                                                               System.Runtime.InteropServices.GCHandleType.Pinned);

                        IntPtr pointer = pin.AddrOfPinnedObject();

                        // Row pitch is one brick row of four-byte voxels, and slice pitch is
                        // _brick_size such rows.
                        RenderingPlugin.Wrapper.SetTexture3DData(native_pointers[ii], (int)_brick_size, (int)_brick_size, 
                                                                 (int)_brick_size, (int)brick_row_length, 
                                                                 (int)_brick_size * (int)brick_row_length, 
                                                                 pointer);

                        pin.Free();
                    }

                    // xb is the part of the last x brick that the data covers. With width 6 and
                    // size 4 this is 2 / 4.0 = 0.5.
                    float xb = width % _brick_size / _brick_size_f;
                    float yb = height % _brick_size / _brick_size_f;
                    float zb = depth % _brick_size / _brick_size_f;

                    for(int ii = 0; ii < actual_number_of_bricks; ++ii)
                    {
                        // Bricks span -0.5..0.5 in local units. Inner bricks keep that full range,
                        // and the last brick on an axis is cut at xb - 0.5. For example, 0.5 - 0.5
                        // = 0 is halfway through the brick.
                        Vector3 box_max = 0.5f * Vector3.one;

                        if(volume_shaders[ii]._index.x == x_bricks - 1)
                        {
                            box_max.x = xb - 0.5f;
                        }

                        if(volume_shaders[ii]._index.y == y_bricks - 1)
                        {
                            box_max.y = yb - 0.5f;
                        }

                        if(volume_shaders[ii]._index.z == z_bricks - 1)
                        {
                            box_max.z = zb - 0.5f;
                        }

                        volume_shaders[ii]._box_max = box_max;
                    }

                    GameObjectReference surrounding_box_reference = new GameObjectReference();
                    _go_pool.Allocate(ref surrounding_box_reference);

                    GameObject surrounding_box;
                    _go_pool.GetObject(surrounding_box_reference, out surrounding_box);

                    // A point light with range 3 is added to the volume parent.
                    Light spotlight = volume_go.AddComponent<Light>();

                    spotlight.type = LightType.Point;
                    spotlight.range = 3;
                    spotlight.intensity = 1;
                    spotlight.renderMode = LightRenderMode.ForcePixel;

                    // The surrounding box is drawn with the line cube mesh and a material built
                    // from the Diva/Line shader.
                    surrounding_box.AddComponent<MeshFilter>().sharedMesh = _line_cube;
                    MeshRenderer line_renderer = surrounding_box.AddComponent<MeshRenderer>();
                    line_renderer.material = new Material(Shader.Find("Diva/Line"));

                    BoxInteraction box_interaction = surrounding_box.AddComponent<BoxInteraction>();
                    // BoxInteraction, BrickBudgeter and the render volume all hold this same
                    // updater array.
                    box_interaction._updaters = volume_shaders;

                    float width_f = (float)width;
                    float height_f = (float)height;
                    float depth_f = (float)depth;
                    float width_bricks_f = (float)x_bricks;
                    float height_bricks_f = (float)y_bricks;
                    float depth_bricks_f = (float)z_bricks;

                    // The compensation factor is the part of the brick grid that real voxels cover
                    // on each axis.
                    float width_compensation_factor = width_f / (width_bricks_f * _brick_size_f);
                    float height_compensation_factor = height_f / (height_bricks_f * _brick_size_f);
                    float depth_compensation_factor = depth_f / (depth_bricks_f * _brick_size_f);

                    // With width 6, size 4 and 2 bricks: factor 0.75, offset (0.375 - 0.5) * 2 =
                    // -0.25, scaled width 1.5. The box therefore spans -1.0 to 0.5.
                    float width_spatial_offset = (width_compensation_factor / 2 - 0.5f) * width_bricks_f;
                    float height_spatial_offset = (height_compensation_factor / 2 - 0.5f) * height_bricks_f;
                    float depth_spatial_offset = (depth_compensation_factor / 2 - 0.5f) * depth_bricks_f;

                    float scaled_width = width_bricks_f * width_compensation_factor;
                    float scaled_height = height_bricks_f * height_compensation_factor;
                    float scaled_depth = depth_bricks_f * depth_compensation_factor;

                    surrounding_box.transform.SetParent(volume_go.transform);

                    surrounding_box.transform.localScale = new Vector3(scaled_width, scaled_height, scaled_depth);
                    surrounding_box.transform.position = new Vector3(width_spatial_offset,
                                                                     height_spatial_offset,
                                                                     depth_spatial_offset);

                    // MouseballRotation is added disabled. SetRenderResourcePosition later writes
                    // its rest pose.
                    volume_go.AddComponent<MouseballRotation>().enabled = false;

                    Draggable draggable = volume_go.AddComponent<Draggable>();
                    draggable._mesh_renderer = line_renderer;
                    draggable._material = line_renderer.material;
                    draggable._enable_physics = false;

                    // BrickBudgeter is handed the brick objects, their updaters and the box
                    // interaction. DestroyRenderVolume disables it first.
                    BrickBudgeter brick_budgeter = volume_go.AddComponent<BrickBudgeter>();
                    brick_budgeter._bricks = brick_game_objects;
                    brick_budgeter._volume_shader_updaters = volume_shaders;
                    brick_budgeter._box_interaction = box_interaction;

                    surrounding_box.SetActive(true);

                    float width_f_2 = (float)width;
                    float height_f_2 = (float)height;
                    float depth_f_2 = (float)depth;

                    // Each axis is divided by the largest dimension and then halved. A 6x4x2
                    // volume gets (0.5, 0.333, 0.167), which keeps the aspect ratio with the
                    // longest axis at 0.5.
                    float max_dimension = (float)Math.Max(width_f_2, Math.Max(height_f_2, depth_f_2));

                    float scaling_factor_x = width_f_2 / max_dimension;
                    float scaling_factor_y = height_f_2 / max_dimension;
                    float scaling_factor_z = depth_f_2 / max_dimension;

                    Vector3 model_scaling = new Vector3(scaling_factor_x, scaling_factor_y, scaling_factor_z) / 
                                            2.0f;

                    // The id is the current count, which is the index the volume takes when it is
                    // added below. InitializeVolumeParent is given the filled handle.
                    render_resource_handle._type = RenderResourceType.Volume;
                    render_resource_handle._system_id = _render_volumes.Count;
                    Diva.Utilities.Volume.InitializeVolumeParent(volume_go,
                                                            render_resource_handle,
                                                            external_id, 
                                                            new float[3] { width_spatial_offset, 
                                                                           height_spatial_offset, 
                                                                           depth_spatial_offset },
                                                            new float[3] { scaled_width,
                                                                           scaled_height,
                                                                           scaled_depth });

                    volume_go.transform.localScale = model_scaling;

                    volume_go.SetActive(true);

                    // Reads a BoxCollider from the volume parent, which must exist once
                    // InitializeVolumeParent has run.
                    surrounding_box.transform.localPosition = volume_go.GetComponent<BoxCollider>().center;

                    // Moves the parent's pivot to the box. The children are detached, the parent
                    // is moved to the box's world position, and the children are reattached with
                    // SetParent, which keeps their world poses. Their active flags are recorded
                    // first and restored afterwards.
                    Transform[] child_transforms = new Transform[volume_go.transform.childCount];
                    bool[] child_active = new bool[volume_go.transform.childCount];

                    Vector3 cube_position = surrounding_box.transform.position;
                    for(int ii = 0; ii < volume_go.transform.childCount; ++ii)
                    {
                        child_transforms[ii] = volume_go.transform.GetChild(ii);
                        child_active[ii] = volume_go.transform.GetChild(ii).gameObject.activeSelf;
                        child_transforms[ii].gameObject.SetActive(true);
                    }

                    volume_go.transform.DetachChildren();

                    volume_go.transform.position = cube_position;

                    for(int ii = 0; ii < child_transforms.Length; ++ii)
                    {
                        child_transforms[ii].SetParent(volume_go.transform);
                        child_transforms[ii].gameObject.SetActive(child_active[ii]);
                    }

                    // The collider centre follows the box's new local position, so the collider
                    // stays over the box after the re-pivot.
                    volume_go.GetComponent<BoxCollider>().center = surrounding_box.transform.localPosition;

                    volume_go.GetComponent<BoxCollider>().enabled = true;

                    render_volume._width = width;
                    render_volume._height = height;
                    render_volume._depth = depth;
                    render_volume._bits_per_sample = bits_per_sample;
                    // Scanline size is in source bytes. A 2-channel 16-bit volume 100 wide gives 2
                    // * 2 * 100 = 400.
                    render_volume._scanline_size = bits_per_sample / 8 * channels * width;
                    render_volume._number_of_frames = number_of_frames;
                    render_volume._x_bricks = x_bricks;
                    render_volume._y_bricks = y_bricks;
                    render_volume._z_bricks = z_bricks;
                    render_volume._scale_x_factor = scaling_factor_x / (float)x_bricks; 
                    render_volume._scale_y_factor = scaling_factor_y / (float)y_bricks;
                    render_volume._scale_z_factor = scaling_factor_z / (float)z_bricks;
                    render_volume._unit_width = unit_width;
                    render_volume._unit_height = unit_height;
                    render_volume._unit_depth = unit_depth;
                    render_volume._number_of_bricks = actual_number_of_bricks;
                    render_volume._is_single_channel = channels == 1;
                    // This equals aligned_channels for every accepted input (1 becomes 2, and 3
                    // stays 3). DestroyRenderVolume relies on that for its texture pool lookup and
                    // its transfer-function count.
                    render_volume._number_of_channels = channels == 3 ? channels : aligned_channels;
                    render_volume._buffers = number_of_buffers;

                    render_volume._parent = volume_go;
                    render_volume._parent_reference = volume_game_object_reference;
                    render_volume._surrounding_box = surrounding_box;
                    render_volume._surrounding_box_reference = surrounding_box_reference;
                    render_volume._bricks = brick_game_objects;
                    render_volume._bricks_references = brick_game_object_references;
                    render_volume._materials = materials;
                    render_volume._updaters = volume_shaders;
                    // Maps each kept brick slot to its grid index.
                    render_volume._brick_indices = bricks_to_be_loaded.ToArray();

                    render_volume._textures = textures;
                    render_volume._volume_texture_references = volume_texture_references;
                    render_volume._texture_pointers = texture_pointers;
                    render_volume._second_textures = second_textures;
                    render_volume._second_texture_references = second_texture_references;
                    render_volume._second_texture_pointers = second_texture_pointers;

                    render_volume._1d_transfer_function_texture = unity_transfer_function_textures;
                    render_volume._1d_transfer_function_texture_references = transfer_function_texture_references;
                    render_volume._1d_transfer_function_texture_pointers = transfer_function_texture_pointers;
                    render_volume._2d_transfer_function_texture = transfer_function_2d_channel_texture;
                    render_volume._2d_transfer_function_texture_references = transfer_function_2d_channel_texture_reference;
                    render_volume._2d_transfer_function_texture_pointers = transfer_function_2d_channel_texture_pointer;

                    // After this call the list index equals the _system_id written into the handle
                    // above.
                    _render_volumes.Add(render_volume);

                    //---- Enable functionality
                    _indicator_arrow.Enable(render_volume._external_id, surrounding_box);

                    _default_manager.Create(render_volume);

                    _view_manager.Create(render_volume);

                    _measure_manager.Create(render_volume);

                    _interact_manager.Create(render_volume);

                    _film_manager.Create(render_volume);

                    return 0;

                default:
                    Debug.LogError("Unsupported number of bits per sample: " + bits_per_sample);
                    return -1;
            }
        }

        /// <summary>
        /// Undoes CreateRenderVolume for a Volume handle. It moves the volume out of the way,
        /// disables its tools and removes it from each manager, returns its textures and game
        /// objects to the pools and drops it from the list. Returns -1 for other handle types, for
        /// a null entry, or when no texture pool matches.
        /// </summary>
        public int DestroyRenderVolume(RenderResourceHandle volume)
        {
            if(volume._type != RenderResourceType.Volume)
            {
                return -1;
            }

            // The id is used as the list index just as given.
            RenderVolume<T> v = _render_volumes[volume._system_id];

            if(v == null)
            {
                return -1;
            }

            // The parent and its collider are sent to a far-off position and the budgeter is
            // turned off before the teardown begins.
            v._parent.GetComponent<BoxCollider>().center = new Vector3(100000000.0f, 10000000.0f, 10000000.0f);
            v._parent.transform.position = new Vector3(100000000.0f, 10000000.0f, 10000000.0f);
            v._parent.GetComponent<BrickBudgeter>().enabled = false;

            // The volume menu and the indicator arrow are only released when they point at this
            // volume.
            if(_volume_menu.GetCurrentVolume() == v._external_id)
            {
                _volume_menu.Disable();
            }

            if(_indicator_arrow.GetCurrentVolume().Equals(v._external_id))
            {
                _indicator_arrow.Disable();
            }

            // Each tool is disabled for this volume before its manager's Destroy is called for it.
            // The measure, film and interact managers below follow the same order.
            _view_manager.DisableSampler(v);
            _view_manager.DisableBasicSampler(v);
            _view_manager.DisableClipper(v);
            _view_manager.DisableTracker(v);
            _view_manager.DisableFlashlight(v);
            _view_manager.DisableProjections(v);

            _view_manager.Destroy(v);

            _measure_manager.DisableCounter(v);
            _measure_manager.DisableRuler(v);
            _measure_manager.DisableVolumetry(v);
            _measure_manager.DisableTrajectorySelector(v);

            _measure_manager.Destroy(v);

            _film_manager.DisablePlayer(v);
            _film_manager.DisableSpline(v);

            _film_manager.Destroy(v);

            _interact_manager.DisableCropper(v);
            _interact_manager.DisableTagger(v);
            _interact_manager.DisableSelector(v);

            _interact_manager.Destroy(v);

            Texture3DPool volume_texture_pool;
            
            // This finds the same pool used at creation, because _number_of_channels equals the
            // aligned count.
            if(Get3DTexturePool(v._bits_per_sample, v._number_of_channels, out volume_texture_pool) == -1)
            {
                Debug.LogError("Could not select texture pool for volume with bits_per_sample = " + 
                               v._bits_per_sample + " and " + v._number_of_channels + " channels");
                return -1;
            }

            // Each kept brick gives back one texture, or two when the volume is double-buffered.
            int number_of_brick_components = v._volume_texture_references.Length;
            for(int ii = 0; ii < number_of_brick_components; ++ii)
            {
                volume_texture_pool.Deallocate(v._volume_texture_references[ii]);

                if(v._buffers > 1)
                {
                    volume_texture_pool.Deallocate(v._second_texture_references[ii]);                
                }
            }

            // Gives back one 1D texture per aligned channel, then the reserved 2D slot.
            for(int ii = 0; ii < v._number_of_channels; ++ii)
            {
                _transfer_function_texture_pool.Deallocate(v._1d_transfer_function_texture_references[ii]);
            }

            _transfer_function_texture_pool.Deallocate(v._2d_transfer_function_texture_references);

            for(int ii = 0; ii < v._number_of_bricks; ++ii)
            {
                _go_pool.Deallocate(v._bricks_references[ii]);
            }

            // Destroys every child of the box's parent, the volume parent, except the box.
            // Object.Destroy takes effect at the end of the frame, so childCount stays the same
            // during this loop.
            for(int ii = 0; ii < v._surrounding_box.transform.parent.childCount; ++ii)
            {
                if(v._surrounding_box.transform.parent.GetChild(ii).gameObject != v._surrounding_box)
                {
                    UnityEngine.Object.Destroy(v._surrounding_box.transform.parent.GetChild(ii).gameObject);
                }
            }
            
            _go_pool.Deallocate(v._surrounding_box_reference);
            // The parent object is released through _scene_context together with the game object
            // pool.
            _scene_context.DestroyBoxCollider(_go_pool, v._parent_reference);

            // Removing the entry moves every later volume down one list position.
            _render_volumes.RemoveAt(volume._system_id);

            // clean up UI
            if (_render_volumes.Count == 0)
            {
                _indicator_arrow.Disable();
            }
            
            v = null;

            return 0;
        }

        /// <summary>
        /// Only VR_DUMMY resources are handled here, through DestroyGameObject on _vr_render_dummy.
        /// Volume handles return -1 and must go to DestroyRenderVolume.
        /// </summary>
        public int DestroyRenderResource(RenderResourceHandle render_resource)
        {
            switch(render_resource._type)
            {
                case RenderResourceType.VR_DUMMY:
                    return DestroyGameObject(render_resource._system_id, ref _vr_render_dummy);

                default:
                    return -1;
            }
        }

        /// <summary>
        /// For a volume this activates the parent, and its bricks and box follow through the
        /// hierarchy.
        /// </summary>
        public int EnableRenderResource(RenderResourceHandle render_resource)
        {
            GameObject go;

            if(GetRenderResourceGameObject(render_resource, out go) < 0)
            {
                return -1;
            }

            go.SetActive(true);

            return 0;
        }

        /// <summary>
        /// Deactivates the resolved object. For a volume this hides the whole brick tree at once.
        /// </summary>
        public int DisableRenderResource(RenderResourceHandle render_resource)
        {
            GameObject go;

            if(GetRenderResourceGameObject(render_resource, out go) < 0)
            {
                return -1;
            }

            go.SetActive(false);

            return 0;
        }

        /// <summary>
        /// Reports the world position, or Vector3.zero together with -1 when the handle does not
        /// resolve.
        /// </summary>
        public int GetRenderResourcePosition(RenderResourceHandle render_resource, out Vector3 vr_position)
        {
            GameObject go;

            if(GetRenderResourceGameObject(render_resource, out go) < 0)
            {
                vr_position = Vector3.zero;
                return -1;
            }

            vr_position = go.transform.position;

            return 0;
        }

        /// <summary>
        /// Sets the world position and local rotation, stores both as the MouseballRotation rest
        /// pose, then calls ResetPosition(false). The object must carry a MouseballRotation, which
        /// CreateRenderVolume adds to every volume parent.
        /// </summary>
        public int SetRenderResourcePosition(RenderResourceHandle render_resource, 
                                             Vector3 volume_position, 
                                             Quaternion volume_rotation, 
                                             bool look_at_camera = false)
        {
            GameObject go;

            if(GetRenderResourceGameObject(render_resource, out go) < 0)
            {
                return -1;
            }

            go.transform.position = volume_position;
            go.transform.localRotation = volume_rotation;

            go.GetComponent<MouseballRotation>()._volume_position = volume_position;
            go.GetComponent<MouseballRotation>()._volume_rotation = volume_rotation;

            go.GetComponent<MouseballRotation>().ResetPosition(false);

            return 0;
        }

        /// <summary>
        /// Calls ResetFirstTouch on the object's Draggable, which CreateRenderVolume adds to every
        /// volume parent.
        /// </summary>
        public int TetherVolumeToHeadset(RenderResourceHandle render_resource)
        {
            GameObject go;

            if(GetRenderResourceGameObject(render_resource, out go) < 0)
            {
                return -1;
            }

            go.GetComponent<Draggable>().ResetFirstTouch();

            return 0;
        }

        /// <summary>
        /// Copies the handle's id into the object's DivaRenderResourceHandle component, which must
        /// be present.
        /// </summary>
        public int SetDivaRenderResourceHandle(RenderResourceHandle render_resource)
        {
            GameObject go;

            if (GetRenderResourceGameObject(render_resource, out go) < 0)
            {
                return -1;
            }

            go.GetComponent<DivaRenderResourceHandle>()._system_id = render_resource._system_id;

            return 0;
        }

        /// <summary>
        /// The angles are Euler degrees about world axes, applied on top of the current rotation,
        /// as Transform.Rotate does.
        /// </summary>
        public int RotateVolume(RenderResourceHandle render_resource, float angle_x, float angle_y, float angle_z)
        {
            GameObject go;
            if (GetRenderResourceGameObject(render_resource, out go) < 0)
            {
                return -1;
            }

            Vector3 point = new Vector3(angle_x, angle_y, angle_z);
            go.transform.Rotate(point, Space.World);

            return 0;
        }
    }

}
