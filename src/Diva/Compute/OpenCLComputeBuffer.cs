/*
 * Wraps OpenCL memory objects created from host byte arrays and stores their dimensions and sample
 * layout next to the cl_mem handle. ComputeBuffer pins the managed array and passes its address to
 * clCreateBuffer, so the device gets a copy of the data at creation. It also pins the resulting
 * handle, and Delete frees both pins and releases the memory object. ComputeImageBuffer runs the
 * base constructor, calls its own Delete, then repeats the pinning with clCreateImage using the
 * given format and descriptor. ComputeImage only pairs an image handle with a sampler.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

using OpenCL;

namespace Diva.Compute {
    public class ComputeBuffer 
    {
        public uint _size_x;
        public uint _size_y;
        public uint _size_z;
        public uint _bits_per_sample;
        public uint _number_of_channels;
        
        public cl_mem _cl_buffer;

        public GCHandle _pinned_array;

        public IntPtr _pointer_array;
        public GCHandle _gc_handle;

        /// <summary>
        /// error is overwritten by the out value of clCreateBuffer, and a failure is only logged,
        /// so the object is still built and callers must check error themselves.
        /// </summary>
        public ComputeBuffer(uint size_x, uint size_y, uint size_z, uint number_of_channels, uint bits_per_sample, ref byte[] data, cl_context context, ref ErrorCode error)
        {
            _size_x = size_x;
            _size_y = size_y;
            _size_z = size_z;
            _bits_per_sample = bits_per_sample;
            _number_of_channels = number_of_channels;

            // Pinning stops the GC from moving data while its address is in use by OpenCL, and the
            // pin is held until Delete frees it.
            _pinned_array = GCHandle.Alloc(data, GCHandleType.Pinned);
            _pointer_array = _pinned_array.AddrOfPinnedObject();

            // CL_MEM_COPY_HOST_PTR makes OpenCL copy data.Length bytes when the buffer is created,
            // and kernels may both read and write the buffer.
            _cl_buffer = Wrapper.clCreateBuffer(
                    context, 
                    cl_mem_flags.CL_MEM_READ_WRITE | cl_mem_flags.CL_MEM_COPY_HOST_PTR,
                    (size_t)data.Length,
                    _pointer_array,
                    out error);

            _gc_handle = GCHandle.Alloc(_cl_buffer, GCHandleType.Pinned);

            if (error != ErrorCode.CL_SUCCESS) { Debug.Log(error); }
        }

        /// <summary>
        /// GCHandle.Free throws on a handle that is no longer allocated, so Delete must run only
        /// once per instance.
        /// </summary>
        public void Delete()
        {
            if (_pinned_array != null) {
                _pinned_array.Free();
            }
             
            if (_gc_handle != null) {
                _gc_handle.Free();
            }

            Wrapper.clReleaseMemObject(_cl_buffer); 
        }

        public uint Size()
        {
            // Gives the byte count, for example 256×256×64 voxels with 1 channel of 16 bits is
            // 256*256*64*1*2 = 8,388,608. The integer division makes any bits_per_sample below 8
            // give 0.
            return _size_x * _size_y * _size_z * _number_of_channels * (_bits_per_sample/8);
        }
    }

    public class ComputeImageBuffer : ComputeBuffer
    {
      cl_image_format _image_format;
      cl_image_desc _image_desc;

      public ComputeImageBuffer(uint size_x, uint size_y, uint size_z, uint number_of_channels, uint bits_per_sample, byte[] data, cl_image_desc image_desc, cl_image_format image_format, cl_context context, ref ErrorCode error) :
          base(size_x, size_y, size_z, number_of_channels, bits_per_sample, ref data, context, ref error)
      {
        // This calls ComputeImageBuffer.Delete, which hides the base method, and it drops the pins
        // and the plain buffer made by the base constructor before the image replaces them.
        Delete();
        _size_x = size_x;
        _size_y = size_y;
        _size_z = size_z;
        _bits_per_sample = bits_per_sample;
        _number_of_channels = number_of_channels;

        _image_desc = image_desc;
        _image_format = image_format;

        _pinned_array = GCHandle.Alloc(data, GCHandleType.Pinned);
        _pointer_array = _pinned_array.AddrOfPinnedObject();

        // Unlike the base buffer, the image is created read-only for kernels, and its data is
        // still copied from the pinned array.
        _cl_buffer = Wrapper.clCreateImage(
              context,
              cl_mem_flags.CL_MEM_READ_ONLY | cl_mem_flags.CL_MEM_COPY_HOST_PTR,
              ref image_format,
              ref image_desc,
              _pointer_array,
              out error);


        _gc_handle = GCHandle.Alloc(_cl_buffer, GCHandleType.Pinned);

        if (error != ErrorCode.CL_SUCCESS) { Debug.Log(error); }

      }

      public void Delete()
      {
         if (_pinned_array != null) {
            _pinned_array.Free();
         }

         if (_gc_handle != null) {
            _gc_handle.Free();
         }

         Wrapper.clReleaseMemObject(_cl_buffer);
      }

      public uint Size()
      {
         // Channel count is left out here, so 128×128×128 at 32 bits gives 8,388,608 bytes
         // whatever the number of channels.
         return _size_x * _size_y * _size_z * (_bits_per_sample / 8);
      }
    }

    public class ComputeImage
    {
      public cl_mem _cl_image;
      public cl_sampler _cl_sampler; 
    }
}
