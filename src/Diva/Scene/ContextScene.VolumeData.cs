/*
 * Packs voxel data for a bricked volume into native 3D textures and adjusts the volume's scene
 * transforms. The volume is cut into cubes of _brick_size voxels that start every _brick_size - 1
 * voxels, so neighbouring bricks share one face. SetTwoChannelData, SetTwoFeatureData and
 * SetErasedVolumeData repack every brick as four bytes per voxel and pass each one to
 * RenderingPlugin.Wrapper.SetTexture3DData. SetVolumeData instead hands the upload to a SetVolume
 * object held in the shared _set_volume field, and VolumeLoadingStatus polls and then clears that
 * field. SetErasedVolumeData first builds per-brick masks of the voxels to zero, then runs the
 * same repacking with the masked voxels written as zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

using Diva.Volume;
using Diva.Events;
using Diva.Scene.Volume;

namespace Diva.Scene
{
	public partial class ContextScene<T> where T : Diva.Volume.Volume
	{
		/*RESOURCE MANAGEMENT*/



		
		public int SetRenderResourceScale(RenderResourceHandle render_resource, float scale_x, float scale_y, float scale_z, float scale_factor, Vector3 physical_scale)
		{

			// Returns 0 after setting the scale, or -1 when the object lookup fails or the volume
			// slot is null. A non-volume resource gets each axis scale times scale_factor on the
			// object the lookup found, e.g. scale 2 with factor 0.5 gives 1 on that axis.
			GameObject obj;

			// A negative result from the lookup means no object was found, so nothing is scaled.
			if (GetRenderResourceGameObject(render_resource, out obj) < 0)
			{
				return -1;
			}

			if (render_resource._type != RenderResourceType.Volume)
			{
				obj.transform.localScale = new Vector3(scale_x * scale_factor, scale_y * scale_factor, scale_z * scale_factor);
			}
			else
			{
				RenderVolume<T> render_volume_object = _render_volumes[render_resource._system_id];

				if(render_volume_object == null)
				{
					return -1;
				}

				// For volumes the object returned by the lookup is replaced, so the new scale is
				// written to _parent rather than to that object.
				obj = render_volume_object._parent;

				// Unity's Vector3 equality is approximate, so a physical_scale within rounding of
				// one selects the factor path. For example, _scale_x_factor 0.5, scale_x 2 and
				// scale_factor 3 give an x scale of 3.
				if (physical_scale == Vector3.one)
				{
					obj.transform.localScale = new Vector3(render_volume_object._scale_x_factor * scale_x * scale_factor, render_volume_object._scale_y_factor * scale_y * scale_factor, render_volume_object._scale_z_factor * scale_z * scale_factor);
				}
				else
				{


					Vector3 box_size = render_volume_object._surrounding_box.transform.localScale;
					// This path ignores scale_x, scale_y and scale_z. Each axis is the physical
					// size divided by the box's local scale, divided by 1000, times scale_factor:
					// physical x 500, box x 0.25 and factor 1 give 500 / 0.25 / 1000 = 2.
					Vector3 new_scale = new Vector3(physical_scale.x / box_size.x, physical_scale.y / box_size.y, physical_scale.z / box_size.z) / 1000 * scale_factor;
					obj.transform.localScale = new_scale;
				}

				// After rescaling, each brick's local scale and position is passed to the updater
				// at the same index, so _updaters needs at least as many entries as _bricks.
				for (int i = 0; i < render_volume_object._bricks.Length; i++)
				{
					render_volume_object._updaters[i].SetLocalScale(render_volume_object._bricks[i].transform.localScale);
					render_volume_object._updaters[i].SetLocalPosition(render_volume_object._bricks[i].transform.localPosition);
				}


			}

	

			return 0;
		}

		/// <summary>
		/// Shows or hides the volume's surrounding box. Unlike the other methods, it checks neither
		/// the handle's type nor whether the volume slot is null.
		/// </summary>
		public void SetVolumeBox(RenderResourceHandle render_resource, bool active)
		{
			_render_volumes[render_resource._system_id]._surrounding_box.SetActive(active); 
		}

	

		/// <summary>
		/// Starts an upload of data into the volume's bricks and returns before the upload ends. It
		/// returns 0 once the upload has started. It returns -1 when the handle is not a volume or
		/// its slot is null, and in that case it logs the Error status value. Callers learn when
		/// the upload completes by polling VolumeLoadingStatus.
		/// </summary>
		public int SetVolumeData(RenderResourceHandle render_resource_handle, byte[] data, uint current_frame, RenderResourceHandleUintEventHandler volume_set)
		{

			if (render_resource_handle._type != RenderResourceType.Volume)
			{

				Debug.LogError(Diva.Volume.VolumeLoadingStatus.Error);

				return -1;
			}

			RenderVolume<T> volume = _render_volumes[render_resource_handle._system_id];

			if (volume == null)
			{

				Debug.LogError(Diva.Volume.VolumeLoadingStatus.Error);

				return -1;
			}


			// SetVolume receives the volume's size, sample format, brick layout, buffer state,
			// both texture pointer sets, the frame number and the volume_set callback. The field
			// holds only the latest upload, so a second call replaces the object that
			// VolumeLoadingStatus watches.
			_set_volume = new SetVolume(data, volume._width, volume._height, volume._depth, volume._bits_per_sample, volume._number_of_channels, volume._number_of_bricks, _brick_render_overlap, volume._bricks,
				 (int)_brick_size, volume._x_bricks, volume._y_bricks, volume._z_bricks, volume._brick_indices, volume._is_single_channel, volume._current_buffer,
				 volume._buffers, volume._texture_pointers, volume._second_texture_pointers, current_frame, render_resource_handle, volume_set);

			_set_volume.Start();

			// Every brick object is switched on right after Start, without waiting for the upload
			// to finish.
			for (int i = 0; i < volume._bricks.Length; i++)
			{
				volume._bricks[i].gameObject.SetActive(true);
			}
		

			return 0;
		}

		/// <summary>
		/// Reports on the upload held in _set_volume. It returns Idle when there is none,
		/// InProgress while its thread runs, and Finished once the thread has stopped.
		/// </summary>
		public VolumeLoadingStatus VolumeLoadingStatus()
		{
			if (_set_volume == null)
			{
				return Diva.Volume.VolumeLoadingStatus.Idle;
			}

				
			if (_set_volume.ThreadRunning())
			{
				return Diva.Volume.VolumeLoadingStatus.InProgress;
			}

			else if (!_set_volume.ThreadRunning())
			{
				// Clearing the field here means Finished is reported once per upload, and every
				// later call returns Idle until SetVolumeData starts another.
				_set_volume = null;
				return Diva.Volume.VolumeLoadingStatus.Finished;
			}

			return Diva.Volume.VolumeLoadingStatus.Error;
		}

	

		/// <summary>
		/// Packs two separate channel arrays into the bricks and uploads them before returning. It
		/// returns -1 for a non-volume handle or a null slot and 0 otherwise. With 8-bit samples,
		/// channel_1 goes to byte 0 and channel_2 to byte 1 of each voxel. With 16-bit samples,
		/// channel_1 fills bytes 0-1 and channel_2 fills bytes 2-3. Any other sample size uploads
		/// zero-filled bricks.
		/// </summary>
		public int SetTwoChannelData(RenderResourceHandle volume, byte[] channel_1, byte[] channel_2)
		{
			if (volume._type != RenderResourceType.Volume)
			{
				return -1;
			}

			RenderVolume<T> v = _render_volumes[volume._system_id];

			if (v == null)
			{
				return -1;
			}

			uint width = v._width;
			uint height = v._height;
			uint depth = v._depth;
			// 8-bit samples give 1 and 16-bit samples give 2; the switch below handles only these
			// two values.
			int bytes_per_channel = (int)(v._bits_per_sample / 8);
			// Every brick texel is four bytes whatever the source format. Offsets below are
			// counted in this four-byte-per-voxel layout and then divided back down to index the
			// source arrays.
			int number_of_bytes = 4;

			int x_bricks = (int)v._x_bricks;
			int y_bricks = (int)v._y_bricks;
			int z_bricks = (int)v._z_bricks;

			// Has one slot per brick in the grid, indexed by z-major brick id. Only ids listed in
			// _brick_indices get an array; the copy loops skip null slots, so those bricks are
			// never written.
			byte[][] extracted_data = new byte[x_bricks * y_bricks * z_bricks][];

			long brick_size = _brick_size;
			// Total bytes in one brick: brick size 4 gives 4 * 4 * 4 * 4 = 256.
			long brick_size_ = brick_size * brick_size * brick_size * number_of_bytes;

			for (int b = 0; b < (long)v._number_of_bricks; b++)
			{
				extracted_data[v._brick_indices[b]] = new byte[brick_size_];
			}

			// The number of bricks in one z layer of the grid, used to step the brick id from one
			// brick layer to the next.
			long x_bricks_ = y_bricks * x_bricks;
			long brick_length = brick_size * number_of_bytes;
			long row_length = (int)(width * number_of_bytes);

			long loop_inc = 1;
			// Rows and slices are walked in brick space. Each extra brick along an axis repeats
			// one shared source row or slice, so the loops run height + y_bricks - 1 rows and
			// depth + z_bricks - 1 slices.
			long number_of_slices = depth + (loop_inc * (z_bricks - 1));
			long current_row = height + (loop_inc * (y_bricks - 1));
			long number_of_rows_per_brick_2d = height;
			long actual_copy_length = 0;

			switch (bytes_per_channel)
			{
				case 1:
					for (int z = 0; z < number_of_slices; z++)
					{
						long z_texture_offset = (long)(z / brick_size * x_bricks_);
						for (int y = 0; y < current_row; y++)
						{
							// The id of the first brick in this row of bricks is the layer offset
							// plus (y / brick_size) * x_bricks; adding x below selects each brick
							// along x.
							long y_texture_offset = (long)(y / brick_size * x_bricks);
							long tmp_texture_offset = z_texture_offset + y_texture_offset;

							// Byte offset of this row inside the brick: y % brick_size rows of
							// brick_length bytes, plus z % brick_size slices of brick_size rows
							// each.
							long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

							actual_copy_length = brick_length;

							// Maps the brick-space row and slice back to the source; subtracting y
							// / brick_size undoes the repeated shared rows. With brick size 4, y =
							// 4 is row 0 of the second brick and reads source row 3, which is also
							// the last row of the first brick.
							long tmp_offset = (z - (z / brick_size)) * number_of_rows_per_brick_2d * row_length + (y - (y / brick_size)) * row_length;

							for (int x = 0; x < x_bricks; x++)
							{

								if (extracted_data[tmp_texture_offset + x] != null)
								{
									// Each brick along x starts brick_length further on but one
									// voxel (4 bytes) back, so brick x begins at source voxel x *
									// (brick_size - 1).
									long source_offset = tmp_offset + (x * brick_length) - (loop_inc * x * number_of_bytes);
									// i advances one four-byte voxel at a time, so (source_offset
									// + i) / 4 is the source voxel index into the
									// one-byte-per-voxel channel arrays.
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = channel_1[(source_offset + i) / 4];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = channel_2[(source_offset + i) / 4];
									}
								}

								// Sets the copy length for the next brick along x and trims it
								// where the source row ends. With width 9, brick size 4 and three
								// bricks, row_length is 36 and brick_length is 16. After x = 1 the
								// length becomes min(16, 36 + 8 - 32) = 12, so the last brick gets
								// three voxels (source 6..8) and its other bytes stay zero.
								actual_copy_length = Math.Min(brick_length, row_length + ((x_bricks - 1) * number_of_bytes) - (brick_length * (x + 1)));
							}
						}
					}
					break;
				case 2:
					for (int z = 0; z < number_of_slices; z++)
					{
						long z_texture_offset = z / brick_size * x_bricks_;
						for (int y = 0; y < current_row; y++)
						{
							long y_texture_offset = (long)(y / brick_size * x_bricks);
							long tmp_texture_offset = z_texture_offset + y_texture_offset;

							long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

							actual_copy_length = brick_length;

							long tmp_offset = (z - (z / brick_size)) * (long)(number_of_rows_per_brick_2d * row_length) + (y - (y / brick_size)) * (long)row_length;

							for (int x = 0; x < x_bricks; x++)
							{
								if (extracted_data[tmp_texture_offset + x] != null)
								{
									long source_offset = tmp_offset + (x * brick_length) - loop_inc * x * number_of_bytes;
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										// For 16-bit samples, (source_offset + i) / 2 equals voxel
										// * 2, the index of that voxel's first sample byte.
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = channel_1[(source_offset + i) / 2];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = channel_1[((source_offset + i) / 2) + 1];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = channel_2[(source_offset + i) / 2];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = channel_2[((source_offset + i) / 2) + 1];
									}
								}

								actual_copy_length = Math.Min(brick_length, row_length + ((x_bricks - 1) * number_of_bytes) - brick_length * (x + 1));
							}
						}
					}
					break;
				default:
					break;
			}

			IntPtr[] textures;

			// With an even _current_buffer and more than one buffer, the second texture set is
			// written; in every other case the first set is written.
			if (v._current_buffer % 2 == 0 && v._buffers > 1)
			{
				textures = v._second_texture_pointers;
			}
			else
			{
				textures = v._texture_pointers;
			}

			// Brick i takes its data from slot _brick_indices[i] and its texture from textures[i],
			// so both must list the bricks in the same order.
			for (int i = 0; i < (long)v._number_of_bricks; i++)
			{
				// The array is pinned so its address stays fixed while the native call reads it,
				// then freed straight after. The row pitch brick_length and the slice pitch
				// brick_size * brick_length match the packed layout.
				GCHandle arr_handle = GCHandle.Alloc(extracted_data[v._brick_indices[i]], GCHandleType.Pinned);
				IntPtr data_ptr = arr_handle.AddrOfPinnedObject();

				RenderingPlugin.Wrapper.SetTexture3DData(textures[i], (int)brick_size, (int)brick_size, (int)brick_size, (int)brick_length, (int)brick_size * (int)brick_length, data_ptr);

				arr_handle.Free();
			}

		

		

			return 0;
		}




		/// <summary>
		/// Uses the same bricking, buffer choice and upload as SetTwoChannelData, but with three
		/// sources. original_data goes to byte 0 for 8-bit samples or bytes 0-1 for 16-bit samples.
		/// feature_1 goes to byte 2 and feature_2 to byte 3. With 8-bit samples byte 1 stays zero.
		/// </summary>
		public int SetTwoFeatureData(RenderResourceHandle render_resource_handle, byte[] original_data, byte[] feature_1, byte[] feature_2)
		{
			if (render_resource_handle._type != RenderResourceType.Volume)
			{
				return -1;
			}


			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

			if (render_volume == null)
			{
				return -1;
			}

			uint width = render_volume._width;
			uint height = render_volume._height;
			uint depth = render_volume._depth;
			int bytes_per_channel = (int)(render_volume._bits_per_sample / 8);
			int number_of_bytes = 4;

			int x_bricks = (int)render_volume._x_bricks;
			int y_bricks = (int)render_volume._y_bricks;
			int z_bricks = (int)render_volume._z_bricks;

			byte[][] extracted_data = new byte[x_bricks * y_bricks * z_bricks][];

			long brick_size = _brick_size;
			long brick_size_ = brick_size * brick_size * brick_size * number_of_bytes;

			for (int b = 0; b < (long)render_volume._number_of_bricks; b++)
			{
				extracted_data[render_volume._brick_indices[b]] = new byte[brick_size_];
			}

			long x_bricks_ = y_bricks * x_bricks;
			long brick_length = brick_size * number_of_bytes;
			long row_length = (int)(width * number_of_bytes);

			long loop_inc = 1;

			long number_of_slices = depth + (loop_inc * (z_bricks - 1));
			long current_row = height + (loop_inc * (y_bricks - 1));
			long number_of_rows_per_brick_2d = height;
			long actual_copy_length = 0;

			switch (bytes_per_channel)
			{
				case 1:
					for (int z = 0; z < number_of_slices; z++)
					{
						long z_texture_offset = (long)(z / brick_size * x_bricks_);
						for (int y = 0; y < current_row; y++)
						{
							long y_texture_offset = (long)(y / brick_size * x_bricks);
							long tmp_texture_offset = z_texture_offset + y_texture_offset;

							long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

							actual_copy_length = brick_length;

							long tmp_offset = (z - (z / brick_size)) * number_of_rows_per_brick_2d * row_length + (y - (y / brick_size)) * row_length;

							for (int x = 0; x < x_bricks; x++)
							{
								if (extracted_data[tmp_texture_offset + x] != null)
								{
									long source_offset = tmp_offset + (x * brick_length) - (loop_inc * x * number_of_bytes);
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										// Each source is indexed by voxel, so all three arrays
										// need one byte per voxel of the full width * height *
										// depth volume.
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = original_data[(source_offset + i) / 4];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = feature_1[(source_offset + i) / 4];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = feature_2[(source_offset + i) / 4];
									}
								}

								actual_copy_length = Math.Min(brick_length, row_length + ((x_bricks - 1) * number_of_bytes) - (brick_length * (x + 1)));
							}
						}
					}
					break;
				case 2:
					for (int z = 0; z < number_of_slices; z++)
					{
						long z_texture_offset = z / brick_size * x_bricks_;
						for (int y = 0; y < current_row; y++)
						{
							long y_texture_offset = (long)(y / brick_size * x_bricks);
							long tmp_texture_offset = z_texture_offset + y_texture_offset;

							long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

							actual_copy_length = brick_length;

							long tmp_offset = (z - (z / brick_size)) * (long)(number_of_rows_per_brick_2d * row_length) + (y - (y / brick_size)) * (long)row_length;

							for (int x = 0; x < x_bricks; x++)
							{
								if (extracted_data[tmp_texture_offset + x] != null)
								{
									long source_offset = tmp_offset + (x * brick_length) - loop_inc * x * number_of_bytes;
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = original_data[(source_offset + i) / 2];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = original_data[((source_offset + i) / 2) + 1];
										// In the 16-bit path original_data is read at voxel * 2
										// for its two bytes, while both feature arrays are still
										// read one byte per voxel at (source_offset + i) / 4.
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = feature_1[(source_offset + i) / 4];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = feature_2[(source_offset + i) / 4];
									}
								}

								actual_copy_length = Math.Min(brick_length, row_length + ((x_bricks - 1) * number_of_bytes) - brick_length * (x + 1));
							}
						}
					}
					break;
				default:
					break;
			}

			IntPtr[] textures;

			if (render_volume._current_buffer % 2 == 0 && render_volume._buffers > 1)
			{
				textures = render_volume._second_texture_pointers;
			}
			else
			{
				textures = render_volume._texture_pointers;
			}

			for (int i = 0; i < (long)render_volume._number_of_bricks; i++)
			{
				GCHandle arr_handle = GCHandle.Alloc(extracted_data[render_volume._brick_indices[i]], GCHandleType.Pinned);
				IntPtr data_ptr = arr_handle.AddrOfPinnedObject();

				RenderingPlugin.Wrapper.SetTexture3DData(textures[i], (int)brick_size, (int)brick_size, (int)brick_size, (int)brick_length, (int)brick_size * (int)brick_length, data_ptr);

				arr_handle.Free();
			}





			return 0;
		}


		/// <summary>
		/// Rebuilds and uploads every brick from data and writes zeros for the voxels listed in
		/// erased_voxels. It returns -1 when the slot is null, the list is null or empty, or no
		/// listed voxel falls inside the brick grid, and 0 otherwise. The handle's type is not
		/// checked. The volume's channel count, sample size, is_single_channel and filter choose
		/// the source layout.
		/// </summary>
		public int SetErasedVolumeData(RenderResourceHandle render_resource_handle, Vector3Int[] erased_voxels, byte[] data, uint color_index, byte[] filter = null)
		{	
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

			if (render_volume == null)
			{
				return -1;
			}

			if (erased_voxels == null || erased_voxels.Length == 0)
			{
				return -1;
			}


			//x,y,z space for 3D volume data
			uint width = render_volume._width;
			uint height = render_volume._height;
			uint depth = render_volume._depth;

			int bytes_per_channel = (int)(render_volume._bits_per_sample / 8);
			int number_of_bytes = 4; //four channels in the texture, A = ch1, B = ch2 etc


			//We want to organize the erased voxels into a dictionary with a key of brick id
			Dictionary<uint, byte[]> erased_volume_bricks = new Dictionary<uint, byte[]>();



			// Builds one byte mask of brick_size cubed entries for each touched brick, keyed by a
			// z-major brick id. Bricks start every _brick_size - 1 voxels, so a voxel on a shared
			// face is marked in every brick that holds it. A voxel listed twice just sets the same
			// flag again.
			for (int i = 0; i < erased_voxels.Length; i++)

			{
				//calculate which brickIDs this voxel corresponds to
				uint step = _brick_size - 1;
				// Coordinates are cast to uint, so under the default unchecked conversion a
				// negative value wraps to a very large number and lands outside the grid below.
				uint vx = (uint)(erased_voxels[i].x);
				uint vy = (uint)(erased_voxels[i].y);
				uint vz = (uint)(erased_voxels[i].z);

				// Along each axis, coordinate v lies in bricks (v - 1) / step through v / step,
				// clamped to the last brick. With step 3, v = 3 is local 3 in brick 0 and local 0
				// in brick 1, while v = 4 lies only in brick 1. A coordinate past the grid gives
				// an empty range and marks nothing.
				for (uint brick_z = (vz == 0) ? 0 : (vz - 1) / step; brick_z <= Math.Min(vz / step, render_volume._z_bricks - 1); brick_z++)
				for (uint brick_y = (vy == 0) ? 0 : (vy - 1) / step; brick_y <= Math.Min(vy / step, render_volume._y_bricks - 1); brick_y++)
				for (uint brick_x = (vx == 0) ? 0 : (vx - 1) / step; brick_x <= Math.Min(vx / step, render_volume._x_bricks - 1); brick_x++)
				{
				// Subtracting the brick's start gives a local coordinate from 0 to step, which
				// always fits inside the brick.
				uint brick_voxel_x = vx - brick_x * step;
				uint brick_voxel_y = vy - brick_y * step;
				uint brick_voxel_z = vz - brick_z * step;


				// This is the same z-major id that the copy loops compute as tmp_texture_offset +
				// x, so each mask lines up with its brick.
				uint brick_id = brick_z * render_volume._y_bricks * render_volume._x_bricks + brick_y * render_volume._x_bricks + brick_x;

				// Voxel index inside the brick in z, y, x order. It equals (extracted_brick_offset
				// + i) / 4 in the copy loops, where the mask is read.
				uint inner_brick_id = brick_voxel_z * (uint)_brick_size * (uint)_brick_size + brick_voxel_y * _brick_size + brick_voxel_x;

				if (!erased_volume_bricks.ContainsKey(brick_id))
				{
					//Create brick if it does not exist
					byte[] chunk = new byte[(int)_brick_size * (int)_brick_size * (int)_brick_size];

					chunk[(int)inner_brick_id] = 1;
					erased_volume_bricks.Add(brick_id, chunk);
				}
				else
				{
					erased_volume_bricks[brick_id][(int)inner_brick_id] = 1;
				}
				}
			}

			// Can only be reached when every listed voxel lies outside the brick grid.
			if (erased_volume_bricks.Count == 0)
			{
				Debug.Log("No bricks modified");
				return -1;
			}




			// Any combination not matched by the branches below leaves the brick arrays
			// zero-filled, and they are uploaded that way.
			int no_of_channels = (int)render_volume._number_of_channels;


			long x_bricks = render_volume._x_bricks;
			long y_bricks = render_volume._y_bricks;
			long z_bricks = render_volume._z_bricks;

			byte[][] extracted_data = new byte[x_bricks * y_bricks * z_bricks][];

			long brick_size = _brick_size;
			long brick_size_ = brick_size * brick_size * brick_size * number_of_bytes;

			for (int b = 0; b < (long)render_volume._number_of_bricks; b++)
			{
				extracted_data[render_volume._brick_indices[b]] = new byte[brick_size_];
			}

			long x_bricks_ = y_bricks * x_bricks;
			long brick_length = brick_size * number_of_bytes;
			long row_length = width * number_of_bytes;

			// These counts repeat the shared rows and slices as in SetTwoChannelData, so each
			// brick along y and z begins at source row and slice brick * (brick_size - 1).
			long number_of_slices = depth + (z_bricks - 1);
			long current_row = height + (y_bricks - 1);
			long number_of_rows_per_brick_2d = height;
			long actual_copy_length = 0;





			// Single channel without a filter: the sample goes to byte 0 (8-bit) or bytes 0-1
			// (16-bit), and the rest of the voxel stays zero.
			if (render_volume._is_single_channel && filter == null)
			{
				switch (bytes_per_channel)
				{
					case 1:
						for (int z = 0; z < number_of_slices; z++)
						{
							long z_texture_offset = (z / brick_size * x_bricks_);
							for (int y = 0; y < current_row; y++)
							{
								long y_texture_offset = (y / brick_size * x_bricks);
								long tmp_texture_offset = z_texture_offset + y_texture_offset;

								long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

								actual_copy_length = brick_length;

								long tmp_offset = (z - (z / brick_size)) * number_of_rows_per_brick_2d * row_length + (y - (y / brick_size)) * row_length;

								for (int x = 0; x < x_bricks; x++)
								{
									if (extracted_data[tmp_texture_offset + x] != null)
									{

										long source_offset = tmp_offset + (x * brick_length) - (long)(x * number_of_bytes);
										//New vox data chunk check logic
										if (erased_volume_bricks.ContainsKey((uint)(tmp_texture_offset + x)))
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												// The mask is read by the voxel's index within the
												// brick, and a marked voxel gets zeros instead of
												// its source value.
												if (erased_volume_bricks[(uint)(tmp_texture_offset + x)][((extracted_brick_offset + i) / 4)] == 1)
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
												}
												else
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 4];
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
												}

											}
										}
										else
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 4];
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;

											}
										}
									}

									actual_copy_length = Math.Min(brick_length, row_length + (x_bricks - 1) * number_of_bytes - brick_length * (x + 1));
								}
							}
						}
						break;
					case 2:
						for (int z = 0; z < number_of_slices; z++)
						{
							long z_texture_offset = (z / brick_size * x_bricks_);
							for (int y = 0; y < current_row; y++)
							{
								long y_texture_offset = (y / brick_size * x_bricks);
								long tmp_texture_offset = z_texture_offset + y_texture_offset;

								long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

								actual_copy_length = brick_length;

								long tmp_offset = (z - (z / brick_size)) * (long)(number_of_rows_per_brick_2d * row_length) + (y - (y / brick_size)) * (long)row_length;

								for (int x = 0; x < x_bricks; x++)
								{
									if (extracted_data[tmp_texture_offset + x] != null)
									{
										long source_offset = tmp_offset + (x * brick_length) - x * number_of_bytes;
										if (erased_volume_bricks.ContainsKey((uint)(tmp_texture_offset + x)))
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												if (erased_volume_bricks[(uint)(tmp_texture_offset + x)][((extracted_brick_offset + i) / 4)] == 1)
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = 0;
												}
												else
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 2];
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[((source_offset + i) / 2) + 1];
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = 0;
												}
											}
										}

										else
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 2];
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[((source_offset + i) / 2) + 1];
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = 0;
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = 0;
											}
										}
									}

									actual_copy_length = Math.Min(brick_length, row_length + (x_bricks - 1) * number_of_bytes - brick_length * (x + 1));

								}
							}
						}
						break;
					default:
						break;
				}
			}
			else if (render_volume._is_single_channel && filter != null)
			{
				// Single channel with a filter: filter is read with the same offsets as data. It
				// fills byte 1 for 8-bit samples, or bytes 2-3 for 16-bit samples, so it must
				// match data's size and layout.
				switch (bytes_per_channel)
				{
					case 1:
						for (int z = 0; z < number_of_slices; z++)
						{
							long z_texture_offset = (z / brick_size * x_bricks_);
							for (int y = 0; y < current_row; y++)
							{
								long y_texture_offset = (y / brick_size * x_bricks);
								long tmp_texture_offset = z_texture_offset + y_texture_offset;

								long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

								actual_copy_length = brick_length;

								long tmp_offset = (z - (z / brick_size)) * number_of_rows_per_brick_2d * row_length + (y - (y / brick_size)) * row_length;

								for (int x = 0; x < x_bricks; x++)
								{
									if (extracted_data[tmp_texture_offset + x] != null)
									{
										long source_offset = tmp_offset + (x * brick_length) - (long)(x * number_of_bytes);
										if (erased_volume_bricks.ContainsKey((uint)(tmp_texture_offset + x)))
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												if (erased_volume_bricks[(uint)(tmp_texture_offset + x)][((extracted_brick_offset + i) / 4)] == 1)
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
												}
												else
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 4];
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = filter[(source_offset + i) / 4];
												}

											}
										}
										else
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 4];
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = filter[(source_offset + i) / 4];
											}
										}

									}

									actual_copy_length = Math.Min(brick_length, row_length + (x_bricks - 1) * number_of_bytes - brick_length * (x + 1));
								}
							}
						}
						break;
					case 2:
						for (int z = 0; z < number_of_slices; z++)
						{
							long z_texture_offset = (z / brick_size * x_bricks_);
							for (int y = 0; y < current_row; y++)
							{
								long y_texture_offset = (y / brick_size * x_bricks);
								long tmp_texture_offset = z_texture_offset + y_texture_offset;

								long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

								actual_copy_length = brick_length;

								long tmp_offset = (z - (z / brick_size)) * (long)(number_of_rows_per_brick_2d * row_length) + (y - (y / brick_size)) * (long)row_length;

								for (int x = 0; x < x_bricks; x++)
								{
									if (extracted_data[tmp_texture_offset + x] != null)
									{
										long source_offset = tmp_offset + (x * brick_length) - x * number_of_bytes;
										if (erased_volume_bricks.ContainsKey((uint)(tmp_texture_offset + x)))
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												if (erased_volume_bricks[(uint)(tmp_texture_offset + x)][((extracted_brick_offset + i) / 4)] == 1)
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = 0;
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = 0;
												}
												else
												{
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 2];
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[((source_offset + i) / 2) + 1];
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = filter[(source_offset + i) / 2];
													extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = filter[((source_offset + i) / 2) + 1];
												}
											}
										}
										else
										{
											for (long i = 0; i < actual_copy_length; i += 4)
											{
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 2];
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[((source_offset + i) / 2) + 1];
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = filter[(source_offset + i) / 2];
												extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = filter[((source_offset + i) / 2) + 1];
											}
										}

									}

									actual_copy_length = Math.Min(brick_length, row_length + (x_bricks - 1) * number_of_bytes - brick_length * (x + 1));

								}
							}
						}
						break;
					default:
						break;
				}
			}
			//two channel texture Rgba32 "RG color (unsigned normalized integer)" 
			else if (no_of_channels == 2 && bytes_per_channel == 1)
			{
				// Two interleaved 8-bit channels: data holds two bytes per voxel, read at voxel *
				// 2 into bytes 0 and 1.
				for (int z = 0; z < number_of_slices; z++)
				{
					long z_texture_offset = (z / brick_size * x_bricks_);
					for (int y = 0; y < current_row; y++)
					{
						long y_texture_offset = (y / brick_size * x_bricks);
						long tmp_texture_offset = z_texture_offset + y_texture_offset;

						long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

						actual_copy_length = brick_length;

						long tmp_offset = (z - (z / brick_size)) * number_of_rows_per_brick_2d * row_length + (y - (y / brick_size)) * row_length;

						for (int x = 0; x < x_bricks; x++)
						{
							if (extracted_data[tmp_texture_offset + x] != null)
							{
								long source_offset = tmp_offset + (x * brick_length) - x * number_of_bytes;
								if (erased_volume_bricks.ContainsKey((uint)(tmp_texture_offset + x)))
								{
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										if (erased_volume_bricks[(uint)(tmp_texture_offset + x)][((extracted_brick_offset + i) / 4)] == 1)
										{
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = 0;
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
										}
										else
										{
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 2];
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[((source_offset + i) / 2) + 1];
										}
									}
								}

								else
								{
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[(source_offset + i) / 2];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[((source_offset + i) / 2) + 1];
									}
								}
							}

							actual_copy_length = Math.Min(brick_length, row_length + ((x_bricks - 1) * number_of_bytes) - brick_length * (x + 1));

						}
					}
				}

			}
			else if (no_of_channels == 3 && bytes_per_channel == 1)
			{

				// Three interleaved 8-bit channels: source rows are 3 * width bytes, so this
				// branch uses its own row and slice strides instead of row_length.
				int no_of_channels_corrected = 3 * (int)width;//width x 3 channels in the data texture

				// brick_size * 3 is one brick row of three-byte voxels in the source. Together
				// with the 3-byte step back per x below, it puts brick x at source voxel x *
				// (brick_size - 1).
				long number_of_rows_per_brick_2d_corrected = brick_size * 3; //data must be copied three bytes at a time

				for (int z = 0; z < number_of_slices; z++)
				{
					long z_texture_offset = (z / brick_size * x_bricks_);
					for (int y = 0; y < current_row; y++)
					{
						long y_texture_offset = (y / brick_size * x_bricks);
						long tmp_texture_offset = z_texture_offset + y_texture_offset;

						long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

						actual_copy_length = brick_length;

						// The slice stride is height * 3 * width bytes and the row stride is 3 *
						// width bytes, with the shared-row correction applied as in the other
						// branches.
						long tmp_offset = (z - (z / brick_size)) * (long)(number_of_rows_per_brick_2d * no_of_channels_corrected) + (y - (y / brick_size)) * no_of_channels_corrected;

						for (int x = 0; x < x_bricks; x++)
						{
							if (extracted_data[tmp_texture_offset + x] != null)
							{
								long source_offset = tmp_offset + (x * number_of_rows_per_brick_2d_corrected) - (long)x * 3;

								// data_index moves 3 bytes per voxel through the source while i
								// moves 4 through the brick, so byte 3 of every voxel stays zero.
								uint data_index = 0;
								if (erased_volume_bricks.ContainsKey((uint)(tmp_texture_offset + x)))
								{
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										if (erased_volume_bricks[(uint)(tmp_texture_offset + x)][((extracted_brick_offset + i) / 4)] == 1)
										{
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = 0;
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = 0;

										}
										else
										{
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[source_offset + data_index];
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[(source_offset + data_index) + 1];
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = data[(source_offset + data_index) + 2];

										}

										data_index += 3;
									}
								}

								else
								{
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[source_offset + data_index];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[(source_offset + data_index) + 1];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = data[(source_offset + data_index) + 2];

										data_index += 3;
									}
								}
							}

							actual_copy_length = Math.Min(brick_length, row_length + ((x_bricks - 1) * number_of_bytes) - (brick_length * (x + 1)));
						}
					}
				}
			}
			//four channel texture Argb32 "ARGB color with 8 bits per channel (unsigned normalized integer)" 
			else if ((no_of_channels == 4 && bytes_per_channel == 1) || (no_of_channels == 2 && bytes_per_channel == 2))
			{

				// Four 8-bit channels, or two 16-bit channels, both have four bytes per voxel. The
				// source layout then matches the brick layout and is copied byte for byte at
				// source_offset + i.
				for (int z = 0; z < number_of_slices; z++)
				{
					long z_texture_offset = (z / brick_size * x_bricks_);
					for (int y = 0; y < current_row; y++)
					{
						long y_texture_offset = (y / brick_size * x_bricks);
						long tmp_texture_offset = z_texture_offset + y_texture_offset;

						long extracted_brick_offset = y % brick_size * brick_length + z % brick_size * brick_size * brick_length;

						actual_copy_length = brick_length;

						long tmp_offset = (z - (z / brick_size)) * (long)(number_of_rows_per_brick_2d * row_length) + (y - (y / brick_size)) * (long)row_length;

						for (int x = 0; x < x_bricks; x++)
						{
							if (extracted_data[tmp_texture_offset + x] != null)
							{
								long source_offset = tmp_offset + (x * brick_length) - x * number_of_bytes;

								if (erased_volume_bricks.ContainsKey((uint)(tmp_texture_offset + x)))
								{
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										if (erased_volume_bricks[(uint)(tmp_texture_offset + x)][((extracted_brick_offset + i) / 4)] == 1)
										{
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = 0;
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = 0;
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = 0;
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = 0;
										}
										else
										{
											// Unmarked voxels copy all four source bytes
											// unchanged, while marked voxels above get zeros in
											// all four.
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[source_offset + i];
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[(source_offset + i) + 1];
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = data[(source_offset + i) + 2];
											extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = data[(source_offset + i) + 3];
										}
									}
								}

								else
								{
									for (long i = 0; i < actual_copy_length; i += 4)
									{
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i] = data[source_offset + i];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 1] = data[(source_offset + i) + 1];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 2] = data[(source_offset + i) + 2];
										extracted_data[tmp_texture_offset + x][extracted_brick_offset + i + 3] = data[(source_offset + i) + 3];
									}

								}
							}


							actual_copy_length = Math.Min(brick_length, row_length + ((x_bricks - 1) * number_of_bytes) - brick_length * (x + 1));

						}
					}
				}
			}

			IntPtr[] textures;

			// The texture set is chosen by the same rule as the other methods.
			if (render_volume._current_buffer % 2 == 0 && render_volume._buffers > 1)
			{
				textures = render_volume._second_texture_pointers;
			}
			else
			{
				textures = render_volume._texture_pointers;
			}

			// Each brick object is activated before its texture is written; here the upload
			// finishes before the method returns.
			for (int i = 0; i < (long)render_volume._number_of_bricks; i++)
			{
				render_volume._bricks[i].SetActive(true);

				// The pinning, pitches and order match the uploads above: data from slot
				// _brick_indices[i] goes to textures[i].
				GCHandle arr_handle = GCHandle.Alloc(extracted_data[render_volume._brick_indices[i]], GCHandleType.Pinned);
				IntPtr data_ptr = arr_handle.AddrOfPinnedObject();

				RenderingPlugin.Wrapper.SetTexture3DData(textures[i], (int)brick_size, (int)brick_size, (int)brick_size, (int)brick_length, (int)brick_size * (int)brick_length, data_ptr);

				arr_handle.Free();
			}

			return 0;
		}
	}
}
