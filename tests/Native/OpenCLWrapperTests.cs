/*
 * Runs a small OpenCL kernel end to end through the wrapper on a CPU device of the Portable
 * Computing Language platform. It finds the platform and device, then creates a context and a
 * queue. Next it copies a host array into a device buffer, builds and runs the kernel over it, and
 * reads the result back. The objects are released at the end in the reverse order of their
 * creation.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using OpenCL;
using Xunit;

public class OpenCLWrapperTests
{
    [Fact]
    public unsafe void RunsAKernelOnABufferOnPoCLsCpuDevice()
    {
        cl_platform_id[] platforms = new cl_platform_id[8];
        Assert.Equal(ErrorCode.CL_SUCCESS, Wrapper.clGetPlatformIDs(8, platforms, out uint count));
        // The platform count may exceed the 8 slots, so only the filled ones are searched. If no
        // platform matches, Find yields a default value whose id is zero, and the next assert
        // catches that.
        cl_platform_id platform = Array.Find(platforms[..(int)Math.Min(count, 8)], p =>
        {
            StringBuilder name = new StringBuilder(256);
            Wrapper.clGetPlatformInfo(p, cl_platform_info.CL_PLATFORM_NAME, (size_t)name.Capacity, name, IntPtr.Zero);
            return name.ToString().Contains("Portable Computing Language");
        });
        Assert.NotEqual(IntPtr.Zero, platform.platform_id);
        cl_device_id[] device = new cl_device_id[1];
        Assert.Equal(ErrorCode.CL_SUCCESS, Wrapper.clGetDeviceIDs(platform, cl_device_type.CL_DEVICE_TYPE_CPU, 1, device, IntPtr.Zero));

        ErrorCode error;
        // The property list is key, value, then a 0 terminator. The platform pointer is cast
        // through long to fit the enum's ulong.
        cl_context_properties[] properties = { cl_context_properties.CL_CONTEXT_PLATFORM, (cl_context_properties)(ulong)(long)platform.platform_id, 0 };
        cl_context context = Wrapper.clCreateContext(properties, 1, device, IntPtr.Zero, IntPtr.Zero, out error);
        Assert.Equal(ErrorCode.CL_SUCCESS, error);
        // A lone 0 is an empty property list.
        cl_command_queue queue = Wrapper.clCreateCommandQueueWithProperties(context, device[0], new cl_command_queue_properties[] { 0 }, out error);
        Assert.Equal(ErrorCode.CL_SUCCESS, error);

        int[] data = { 1, 2, 3, 4, 5 };
        cl_mem buffer;
        // The array is pinned only for the call. COPY_HOST_PTR copies it into the buffer when the
        // buffer is created.
        fixed (int* host = data)
        {
            buffer = Wrapper.clCreateBuffer(context, cl_mem_flags.CL_MEM_READ_WRITE | cl_mem_flags.CL_MEM_COPY_HOST_PTR, (size_t)(data.Length * sizeof(int)), (IntPtr)host, out error);
        }
        Assert.Equal(ErrorCode.CL_SUCCESS, error);

        // Each work-item i writes a[i]*10+i, so index 3 becomes 4*10+3 = 43.
        string source = "__kernel void times_ten(__global int* a) { int i = get_global_id(0); a[i] = a[i] * 10 + i; }";
        cl_program program = Wrapper.clCreateProgramWithSource(context, 1, new[] { source }, new[] { (size_t)source.Length }, out error);
        Assert.Equal(ErrorCode.CL_SUCCESS, error);
        Assert.Equal(ErrorCode.CL_SUCCESS, Wrapper.clBuildProgram(program, 0, null, null, IntPtr.Zero, IntPtr.Zero));
        cl_kernel kernel = Wrapper.clCreateKernel(program, "times_ten", out error);
        Assert.Equal(ErrorCode.CL_SUCCESS, error);

        // The argument is the address of the cl_mem handle, sized as a handle.
        Assert.Equal(ErrorCode.CL_SUCCESS, Wrapper.clSetKernelArg(kernel, 0, (size_t)sizeof(cl_mem), (IntPtr)(&buffer)));
        // One dimension of 5 work-items. A null local size leaves the work-group size to the
        // implementation.
        Assert.Equal(ErrorCode.CL_SUCCESS, Wrapper.clEnqueueNDRangeKernel(queue, kernel, 1, null, new[] { (size_t)data.Length }, null, 0, null, null));
        int[] result = new int[data.Length];
        fixed (int* host = result)
        {
            // The blocking flag makes the read finish before the pinned block ends and the result
            // is checked.
            Assert.Equal(ErrorCode.CL_SUCCESS, Wrapper.clEnqueueReadBuffer(queue, buffer, 1, (size_t)0, (size_t)(result.Length * sizeof(int)), (IntPtr)host, 0, null, null));
        }
        Assert.Equal(new[] { 10, 21, 32, 43, 54 }, result);

        Wrapper.clReleaseKernel(kernel);
        Wrapper.clReleaseProgram(program);
        Wrapper.clReleaseMemObject(buffer);
        Wrapper.clReleaseCommandQueue(queue);
        Wrapper.clReleaseContext(context);
    }
}
