using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Diva.Events;
using Diva.Volume;
using OpenCL;
using UnityEngine;

namespace Diva.Compute
{
    /// <summary>
    /// The OpenCL side of the compute jobs: a context and an in-order queue on the first device found, and the
    /// kernels of StreamingAssets/OpenCL/*.cl. Each method queues its work on the volume's current frame and
    /// returns the job to poll: IsComplete, then Terminate (which leaves the result where the method says and runs
    /// the callback), then Cleanup. All calls, polls included, belong on one thread. Buffers and kernels that no
    /// job owns are released once their work is queued: OpenCL keeps them until that work is done.
    /// </summary>
    public class ContextCompute
    {
        private static readonly string[] FAMILIES = { "PIXEL_VALUE", "MINIMUM", "MAXIMUM", "MEAN", "STDDEV", "GAUSSIAN", "GRADIENT", "LAPLACE", "VALUE_M_BLUR", "MEDIAN", "ENTROPY" };

        private cl_context _context;
        private cl_command_queue _queue;
        private cl_program _program;

        public ContextCompute()
        {
            ErrorCode error;
            cl_platform_id[] platform = new cl_platform_id[1];
            cl_device_id[] device = new cl_device_id[1];
            Wrapper.clGetPlatformIDs(1, platform, IntPtr.Zero);
            error = Wrapper.clGetDeviceIDs(platform[0], cl_device_type.CL_DEVICE_TYPE_ALL, 1, device, IntPtr.Zero);
            if (error != ErrorCode.CL_SUCCESS) { Debug.LogError("No OpenCL device: " + error); }

            cl_context_properties[] properties = { cl_context_properties.CL_CONTEXT_PLATFORM, (cl_context_properties)(ulong)(long)platform[0].platform_id, 0 };
            _context = Wrapper.clCreateContext(properties, 1, device, IntPtr.Zero, IntPtr.Zero, out error);
            _queue = Wrapper.clCreateCommandQueueWithProperties(_context, device[0], new cl_command_queue_properties[] { 0 }, out error);

            string[] sources = Directory.GetFiles(Application.streamingAssetsPath + "/OpenCL", "*.cl").OrderBy(f => f).Select(File.ReadAllText).ToArray();
            _program = Wrapper.clCreateProgramWithSource(_context, (uint)sources.Length, sources, sources.Select(s => (size_t)s.Length).ToArray(), out error);
            error = Wrapper.clBuildProgram(_program, 0, null, null, IntPtr.Zero, IntPtr.Zero);
            if (error != ErrorCode.CL_SUCCESS)
            {
                StringBuilder build_log = new StringBuilder(1 << 16);
                Wrapper.clGetProgramBuildInfo(_program, device[0], cl_program_build_info.CL_PROGRAM_BUILD_LOG, (size_t)build_log.Capacity, build_log, IntPtr.Zero);
                Debug.LogError("Could not build the OpenCL kernels: " + error + "\n" + build_log);
            }
        }

        /// <summary>
        /// 256 bins per channel (on the top 8 bits), each channel's log(1 + count) scaled to 0..1, channel after
        /// channel in volume_data._normalized_log_histograms.
        /// </summary>
        public ComputeJob ComputeHistogram(VolumeData volume_data, AsyncComputeJobEventCallback callback)
        {
            int channels = (int)volume_data._samples_per_pixel, bytes = (int)volume_data._bits_per_sample / 8;
            byte[] frame = volume_data.CurrentFrame();
            ComputeBuffer data = Input(volume_data, frame);
            float[] histogram = new float[256 * channels];
            cl_mem counts = Zeros(histogram.Length * 4), output = Zeros(histogram.Length * 4);
            Run("histogram", frame.Length / bytes, data._cl_buffer, channels, bytes, counts);
            Run("normalize_log", channels, counts, 256, output);
            data.Delete();
            Wrapper.clReleaseMemObject(counts);
            cl_event done = Read(output, histogram, out GCHandle pin);
            ComputeJob job = new HistogramComputeJob(volume_data, v => { pin.Free(); v._normalized_log_histograms = histogram; callback(v); }, output);
            job.SetTerminationEvent(done);
            return job;
        }

        /// <summary>
        /// The filter that the FeatureType names (family and cube size; the gaussian's sigma is the one named, or
        /// 0.3 * ((size - 1) / 2 - 1) + 0.8), channel by channel, in volume_data._feature (the frame's layout).
        /// </summary>
        public ComputeJob ComputeFeature(VolumeData volume_data, FeatureType feature, AsyncComputeFeatureJobEventCallback callback, VolumeDataEventHandler host_callback)
        {
            // E.g. MEAN_5x5x5, GAUSSIAN_SIGMA05_9x9x9 (SIGMA5 is 5, SIGMA05 is 0.5); PIXEL_VALUE has no size.
            Match name = Regex.Match(feature.ToString(), @"^(\w+?)(?:_SIGMA(\d+))?_(\d+)x");
            int size = name.Success ? int.Parse(name.Groups[3].Value) : 1;
            float sigma = name.Groups[2].Success ? float.Parse(name.Groups[2].Value.Insert(1, "."), CultureInfo.InvariantCulture) : 0.3f * ((size - 1) * 0.5f - 1) + 0.8f;
            int family = Array.IndexOf(FAMILIES, name.Success ? name.Groups[1].Value : FAMILIES[0]);

            int channels = (int)volume_data._samples_per_pixel, bytes = (int)volume_data._bits_per_sample / 8;
            byte[] frame = volume_data.CurrentFrame(), result = new byte[frame.Length];
            ComputeBuffer data = Input(volume_data, frame);
            cl_mem output = Zeros(result.Length);
            Run("feature", frame.Length / bytes, data._cl_buffer, (int)volume_data._width, (int)volume_data._height, (int)volume_data._depth,
                channels, bytes, family, size / 2, sigma, output);
            data.Delete();
            cl_event done = Read(output, result, out GCHandle pin);
            Wrapper.clReleaseMemObject(output);
            ComputeJob job = new FeatureComputeJob(volume_data, feature, (v, f, h) => { pin.Free(); v._feature = result; callback(v, f, h); }, host_callback);
            job.SetTerminationEvent(done);
            return job;
        }

        public void Cleanup()
        {
            Wrapper.clReleaseProgram(_program);
            Wrapper.clReleaseCommandQueue(_queue);
            Wrapper.clReleaseContext(_context);
        }

        private ComputeBuffer Input(VolumeData volume_data, byte[] data)
        {
            ErrorCode error = ErrorCode.CL_SUCCESS;
            return new ComputeBuffer(volume_data._width, volume_data._height, volume_data._depth, volume_data._samples_per_pixel, volume_data._bits_per_sample, ref data, _context, ref error);
        }

        private unsafe cl_mem Zeros(int size)
        {
            fixed (byte* zeros = new byte[size])
            {
                return Wrapper.clCreateBuffer(_context, cl_mem_flags.CL_MEM_READ_WRITE | cl_mem_flags.CL_MEM_COPY_HOST_PTR, (size_t)size, (IntPtr)zeros, out ErrorCode error);
            }
        }

        /// <summary>
        /// Queues the kernel over `size` work items; the arguments are cl_mem, int or float.
        /// </summary>
        private unsafe void Run(string kernel_name, int size, params object[] arguments)
        {
            cl_kernel kernel = Wrapper.clCreateKernel(_program, kernel_name, out ErrorCode error);
            for (uint i = 0; i < arguments.Length; i++)
            {
                switch (arguments[i])
                {
                    case cl_mem m: error |= Wrapper.clSetKernelArg(kernel, i, (size_t)sizeof(cl_mem), (IntPtr)(&m)); break;
                    case int n: error |= Wrapper.clSetKernelArg(kernel, i, (size_t)sizeof(int), (IntPtr)(&n)); break;
                    case float f: error |= Wrapper.clSetKernelArg(kernel, i, (size_t)sizeof(float), (IntPtr)(&f)); break;
                }
            }
            error |= Wrapper.clEnqueueNDRangeKernel(_queue, kernel, 1, null, new[] { (size_t)size }, null, 0, null, null);
            if (error != ErrorCode.CL_SUCCESS) { Debug.LogError("Could not run the kernel " + kernel_name + ": " + error); }
            Wrapper.clReleaseKernel(kernel);
        }

        /// <summary>
        /// Queues the read of the buffer into the pinned target and returns its event; the pin is freed when
        /// the job terminates.
        /// </summary>
        private cl_event Read(cl_mem buffer, Array target, out GCHandle pin)
        {
            pin = GCHandle.Alloc(target, GCHandleType.Pinned);
            cl_event[] done = new cl_event[1];
            Wrapper.clEnqueueReadBuffer(_queue, buffer, 0, (size_t)0, (size_t)Buffer.ByteLength(target), pin.AddrOfPinnedObject(), 0, null, done);
            Wrapper.clFlush(_queue);
            return done[0];
        }
    }
}
