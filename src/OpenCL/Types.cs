/*
 * Mirrors OpenCL C types for interop calls: size_t wraps a pointer-sized unsigned integer, each
 * handle struct wraps one native pointer, and sequentially laid out structs reproduce the C image
 * format, image descriptor and buffer-region structs field for field. The enums give each query,
 * flag and status parameter its own typed name with the C constant as value. Field order and
 * widths in these structs are what the native side reads, so reordering or retyping a field
 * changes the bytes passed.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenCL
{
    /// <summary>
    /// The C size_t: pointer-sized and unsigned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct size_t
    {
        /// <summary>
        /// The only field, so the struct marshals with the width of a native pointer: 4 bytes in a
        /// 32-bit process, 8 in a 64-bit one.
        /// </summary>
        private UIntPtr value;

        /// <summary>
        /// Converts through UIntPtr both ways; for example (int)(size_t)1024 gives 1024 back. Only
        /// values that fit in an int come back unchanged.
        /// </summary>
        public static explicit operator size_t(int value) { return new size_t { value = (UIntPtr)value }; }
        public static explicit operator int(size_t size) { return (int)size.value; }
    }

    // Handles of OpenCL objects; a zero pointer means none.
    public struct cl_platform_id { public IntPtr platform_id; }
    public struct cl_device_id { public IntPtr device_id; }
    public struct cl_context { public IntPtr context; }
    public struct cl_command_queue { public IntPtr queue; }
    public struct cl_mem { public IntPtr mem; }
    public struct cl_program { public IntPtr program; }
    public struct cl_kernel { public IntPtr kernel; }
    public struct cl_event { public IntPtr event_pointer; }
    public struct cl_sampler { public IntPtr sampler; }

    /// <summary>
    /// Two 32-bit enums in C order, channel order then channel data type; CL_RGBA with
    /// CL_SIGNED_INT8, for instance, describes pixels of four signed 8-bit channels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cl_image_format
    {
        public cl_channel_order image_channel_order;
        public cl_channel_type image_channel_data_type;
    }

    /// <summary>
    /// Field order follows the C cl_image_desc: the six size fields widen with the process's
    /// pointer size, the level and sample counts stay 32-bit, and buffer is a handle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cl_image_desc
    {
        public cl_mem_object_type image_type;
        public size_t image_width, image_height, image_depth, image_array_size, image_row_pitch, image_slice_pitch;
        public uint num_mip_levels, num_samples;
        public cl_mem buffer;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct cl_buffer_region
    {
        /// <summary>
        /// Origin and size of a sub-buffer, both in bytes of the parent buffer.
        /// </summary>
        public size_t origin, size;
    }

    /// <summary>
    /// Event callback signature: the event, the execution status it reached, and the user data
    /// pointer given when the callback was registered.
    /// </summary>
    public delegate void pfn_event_notify(cl_event event_p, int event_command_exec_status, IntPtr user_data);

    // Of the enums below, only the values that the code names; all of ErrorCode, whose names the logs print.
    public enum ErrorCode : int
    {
        /// <summary>
        /// Success is zero and every error negative, with nothing defined from -20 to -29. Casting
        /// a returned int to ErrorCode and calling ToString gives the member name; a value with no
        /// member prints as the bare number.
        /// </summary>
        CL_SUCCESS = 0, CL_DEVICE_NOT_FOUND = -1, CL_DEVICE_NOT_AVAILABLE = -2, CL_COMPILER_NOT_AVAILABLE = -3,
        CL_MEM_OBJECT_ALLOCATION_FAILURE = -4, CL_OUT_OF_RESOURCES = -5, CL_OUT_OF_HOST_MEMORY = -6,
        CL_PROFILING_INFO_NOT_AVAILABLE = -7, CL_MEM_COPY_OVERLAP = -8, CL_IMAGE_FORMAT_MISMATCH = -9,
        CL_IMAGE_FORMAT_NOT_SUPPORTED = -10, CL_BUILD_PROGRAM_FAILURE = -11, CL_MAP_FAILURE = -12,
        CL_MISALIGNED_SUB_BUFFER_OFFSET = -13, CL_EXEC_STATUS_ERROR_FOR_EVENTS_IN_WAIT_LIST = -14,
        CL_COMPILE_PROGRAM_FAILURE = -15, CL_LINKER_NOT_AVAILABLE = -16, CL_LINK_PROGRAM_FAILURE = -17,
        CL_DEVICE_PARTITION_FAILED = -18, CL_KERNEL_ARG_INFO_NOT_AVAILABLE = -19, CL_INVALID_VALUE = -30,
        CL_INVALID_DEVICE_TYPE = -31, CL_INVALID_PLATFORM = -32, CL_INVALID_DEVICE = -33, CL_INVALID_CONTEXT = -34,
        CL_INVALID_QUEUE_PROPERTIES = -35, CL_INVALID_COMMAND_QUEUE = -36, CL_INVALID_HOST_PTR = -37,
        CL_INVALID_MEM_OBJECT = -38, CL_INVALID_IMAGE_FORMAT_DESCRIPTOR = -39, CL_INVALID_IMAGE_SIZE = -40,
        CL_INVALID_SAMPLER = -41, CL_INVALID_BINARY = -42, CL_INVALID_BUILD_OPTIONS = -43, CL_INVALID_PROGRAM = -44,
        CL_INVALID_PROGRAM_EXECUTABLE = -45, CL_INVALID_KERNEL_NAME = -46, CL_INVALID_KERNEL_DEFINITION = -47,
        CL_INVALID_KERNEL = -48, CL_INVALID_ARG_INDEX = -49, CL_INVALID_ARG_VALUE = -50, CL_INVALID_ARG_SIZE = -51,
        CL_INVALID_KERNEL_ARGS = -52, CL_INVALID_WORK_DIMENSION = -53, CL_INVALID_WORK_GROUP_SIZE = -54,
        CL_INVALID_WORK_ITEM_SIZE = -55, CL_INVALID_GLOBAL_OFFSET = -56, CL_INVALID_EVENT_WAIT_LIST = -57,
        CL_INVALID_EVENT = -58, CL_INVALID_OPERATION = -59, CL_INVALID_GL_OBJECT = -60, CL_INVALID_BUFFER_SIZE = -61,
        CL_INVALID_MIP_LEVEL = -62, CL_INVALID_GLOBAL_WORK_SIZE = -63, CL_INVALID_PROPERTY = -64,
        CL_INVALID_IMAGE_DESCRIPTOR = -65, CL_INVALID_COMPILER_OPTIONS = -66, CL_INVALID_LINKER_OPTIONS = -67,
        CL_INVALID_DEVICE_PARTITION_COUNT = -68, CL_INVALID_PIPE_SIZE = -69, CL_INVALID_DEVICE_QUEUE = -70,
        CL_INVALID_SPEC_ID = -71, CL_MAX_SIZE_RESTRICTION_EXCEEDED = -72
    }

    public enum cl_platform_info : uint
    {
        CL_PLATFORM_NAME = 0x0902
    }

    [Flags]
    public enum cl_device_type : ulong
    {
        /// <summary>
        /// Bit flags: CPU is 2 and GPU is 4, so CPU | GPU is 6; ALL sets the low 32 bits and so
        /// covers both.
        /// </summary>
        CL_DEVICE_TYPE_CPU = 1 << 1, CL_DEVICE_TYPE_GPU = 1 << 2, CL_DEVICE_TYPE_ALL = 0xFFFFFFFF
    }

    public enum cl_device_info : uint
    {
        CL_DEVICE_VERSION = 0x102F
    }

    /// <summary>
    /// Empty enums still type their parameters; any value of the underlying width can be cast in.
    /// </summary>
    public enum cl_device_fp_config : ulong { }
    public enum cl_device_mem_cache_type : uint { }
    public enum cl_device_local_mem_type : uint { }
    public enum cl_device_exec_capabilities : ulong { }
    public enum cl_command_queue_properties : ulong { }
    public enum cl_context_info : uint { }

    public enum cl_context_properties : ulong
    {
        /// <summary>
        /// Key in a context's property list, followed by the platform id; the list ends with a zero
        /// entry.
        /// </summary>
        CL_CONTEXT_PLATFORM = 0x1084
    }

    public enum cl_device_partition_property : ulong { }
    public enum cl_command_queue_info : uint { }

    [Flags]
    public enum cl_mem_flags : ulong
    {
        /// <summary>
        /// Combinable: CL_MEM_READ_ONLY | CL_MEM_COPY_HOST_PTR is 4 | 32 = 36, a read-only buffer
        /// filled from host memory when it is created.
        /// </summary>
        CL_MEM_READ_WRITE = 1 << 0, CL_MEM_WRITE_ONLY = 1 << 1, CL_MEM_READ_ONLY = 1 << 2, CL_MEM_COPY_HOST_PTR = 1 << 5
    }

    public enum cl_svm_mem_flags : ulong { }
    public enum cl_mem_migration_flags : ulong { }

    public enum cl_channel_order : uint
    {
        CL_RGBA = 0x10B5
    }

    public enum cl_channel_type : uint
    {
        CL_SIGNED_INT8 = 0x10D7
    }

    public enum cl_mem_object_type : uint { }
    public enum cl_mem_info : uint { }
    public enum cl_image_info : uint { }
    public enum cl_pipe_info : uint { }
    public enum cl_addressing_mode : uint { }
    public enum cl_filter_mode : uint { }
    public enum cl_sampler_info : uint { }
    public enum cl_sampler_properties : ulong { }
    public enum cl_map_flags : ulong { }

    public enum cl_program_build_info : uint
    {
        /// <summary>
        /// Asks clGetProgramBuildInfo for the build log text.
        /// </summary>
        CL_PROGRAM_BUILD_LOG = 0x1183
    }

    public enum cl_kernel_info : uint { }
    public enum cl_kernel_arg_info : uint { }
    public enum cl_kernel_arg_address_qualifier : uint { }
    public enum cl_kernel_arg_access_qualifier : uint { }
    public enum cl_kernel_arg_type_qualifier : ulong { }
    public enum cl_kernel_work_group_info : uint { }
    public enum cl_kernel_sub_group_info : uint { }
    public enum cl_kernel_exec_info : uint { }

    public enum cl_event_info : uint
    {
        /// <summary>
        /// Asks clGetEventInfo for the execution status an event has reached.
        /// </summary>
        CL_EVENT_COMMAND_EXECUTION_STATUS = 0x11D3
    }

    public enum cl_command_type : uint { }
    public enum cl_command_execution_status : int { }
    public enum cl_buffer_create_type : uint { }
    public enum cl_profiling_info : uint { }
}
