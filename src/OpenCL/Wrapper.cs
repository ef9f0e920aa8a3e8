using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OpenCL
{
    public static class Wrapper
    {
        /// <summary>
        /// Name of the library we are wrapping for.
        /// </summary>
        public const string Library = "OpenCL";

        #region Platform APIs
        /// <summary>
        /// Obtain the list of platforms available.
        /// </summary>
        /// <param name="num_entries">Value representing the number of cl_platform_ids that can be added to the buffer.</param>
        /// <param name="platforms">The allocated array of cl_platform_ids to write on.</param>
        /// <param name="num_platforms">Number of matching platforms.</param>
        /// <returns>Completion Code.</returns>
        [DllImport(Library, EntryPoint = "clGetPlatformIDs")]
        public static extern ErrorCode clGetPlatformIDs([MarshalAs(UnmanagedType.U4)] uint num_entries, [MarshalAs(UnmanagedType.LPArray)][Out] cl_platform_id[] platforms, [MarshalAs(UnmanagedType.U4)] out uint num_platforms);
        
        /// <summary>
        /// Obtain the list of platforms available.
        /// </summary>
        /// <param name="num_entries">Value representing the number of cl_platform_ids that can be added to the buffer.</param>
        /// <param name="platforms">The allocated array of cl_platform_ids to write on.</param>
        /// <param name="num_platforms">Number of matching platforms.</param>
        /// <returns>Completion Code.</returns>
        [DllImport(Library, EntryPoint = "clGetPlatformIDs")]
        public static extern ErrorCode clGetPlatformIDs([MarshalAs(UnmanagedType.U4)] uint num_entries, [MarshalAs(UnmanagedType.LPArray)][Out] cl_platform_id[] platforms, [Out] IntPtr num_platforms);

        /// <summary>
        /// Get specific information about the OpenCL platform.
        /// The following information can be queried using clGetPlatformInfo:
        /// CL_PLATFORM_PROFILE = 0x0900, CL_PLATFORM_VERSION = 0x0901, CL_PLATFORM_NAME = 0x0902, CL_PLATFORM_VENDOR = 0x0903, CL_PLATFORM_EXTENSIONS = 0x0904, CL_PLATFORM_HOST_TIMER_RESOLUTION = 0x0905
        /// </summary>
        /// <param name="platform">The platform that is being queried for data.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetPlatformInfo")]
        public static extern ErrorCode clGetPlatformInfo(cl_platform_id platform, cl_platform_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPStr)][Out] StringBuilder param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Get specific information about the OpenCL platform.
        /// The following information can be queried using clGetPlatformInfo:
        /// CL_PLATFORM_PROFILE = 0x0900, CL_PLATFORM_VERSION = 0x0901, CL_PLATFORM_NAME = 0x0902, CL_PLATFORM_VENDOR = 0x0903, CL_PLATFORM_EXTENSIONS = 0x0904, CL_PLATFORM_HOST_TIMER_RESOLUTION = 0x0905
        /// </summary>
        /// <param name="platform">The platform that is being queried for data.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetPlatformInfo")]
        public static extern ErrorCode clGetPlatformInfo(cl_platform_id platform, cl_platform_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPStr)][Out] StringBuilder param_value, [Out] IntPtr param_value_size_ret);

        #endregion

        #region Device APIs

        /// <summary>
        /// Obtain the list of devices available on a platform.
        /// </summary>
        /// <param name="platform">The platform from which devices are selected.</param>
        /// <param name="device_type">A bitfield that identifies the type of OpenCL device.</param>
        /// <param name="num_entries">The number of entries that can be added to devices.</param>
        /// <param name="devices">A buffer to write the list of devices.</param>
        /// <param name="num_devices">An optional buffer to write the number of devices that match device_type.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceIDs")]
        public static extern ErrorCode clGetDeviceIDs(cl_platform_id platform, cl_device_type device_type, uint num_entries, [MarshalAs(UnmanagedType.LPArray)][In] cl_device_id[] devices, out uint num_devices);

        /// <summary>
        /// Obtain the list of devices available on a platform.
        /// </summary>
        /// <param name="platform">The platform from which devices are selected.</param>
        /// <param name="device_type">A bitfield that identifies the type of OpenCL device.</param>
        /// <param name="num_entries">The number of entries that can be added to devices.</param>
        /// <param name="devices">A buffer to write the list of devices.</param>
        /// <param name="num_devices">An optional buffer to write the number of devices that match device_type.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceIDs")]
        public static extern ErrorCode clGetDeviceIDs(cl_platform_id platform, cl_device_type device_type, uint num_entries, [Out] cl_device_id[] devices, [Out] IntPtr num_devices);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPStr)][Out] StringBuilder param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out cl_device_type param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPArray)][Out] uint[] param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out ulong param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPStr)][Out] StringBuilder param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out cl_device_fp_config param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out cl_device_mem_cache_type param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out cl_device_local_mem_type param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out cl_device_exec_capabilities param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out cl_command_queue_properties param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get specific information about an OpenCL device.
        /// </summary>
        /// <param name="device">The detailed information related to an OpenCL Device.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">Where to store the returned data.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clGetDeviceInfo")]
        public static extern ErrorCode clGetDeviceInfo(cl_device_id device, cl_device_info param_name, size_t param_value_size, out cl_platform_id param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Creates an array of sub-devices that each reference a non-overlapping region of the in_device. 
        /// </summary>
        /// <param name="in_device">The device to be partitioned.</param>
        /// <param name="properties">A pointer to a list of properties and their corresponding values.</param>
        /// <param name="num_devices">The number of elements in the array of devices that is to be returned.</param>
        /// <param name="out_devices">An array where sub-devices are written.</param>
        /// <param name="num_devices_ret">The exact number of devices the in_device has been or can be partitioned into.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clCreateSubDevices")]
        public static extern ErrorCode clCreateSubDevices(cl_device_id in_device, [MarshalAs(UnmanagedType.LPArray)][In] cl_device_partition_property[] properties, uint num_devices, [Out] cl_device_id[] out_devices, out uint num_devices_ret);

        /// <summary>
        /// Creates an array of sub-devices that each reference a non-overlapping region of the in_device. 
        /// </summary>
        /// <param name="in_device">The device to be partitioned.</param>
        /// <param name="properties">A pointer to a list of properties and their corresponding values.</param>
        /// <param name="num_devices">The number of elements in the array of devices that is to be returned.</param>
        /// <param name="out_devices">An array where sub-devices are written.</param>
        /// <param name="num_devices_ret">The exact number of devices the in_device has been or can be partitioned into.</param>
        /// <returns>Completion Code</returns>
        [DllImport(Library, EntryPoint = "clCreateSubDevices")]
        public static extern ErrorCode clCreateSubDevices(cl_device_id in_device, [MarshalAs(UnmanagedType.LPArray)][In] cl_device_partition_property[] properties, uint num_devices, [Out] cl_device_id[] out_devices, [Out] IntPtr num_devices_ret);

        /// <summary>
        /// Increments the device reference count.
        /// </summary>
        /// <param name="device">A cl_device_id that must be a sub-device.</param>
        /// <returns>Completion code.</returns>
        [DllImport(Library, EntryPoint = "clRetainDevice")]
        public static extern ErrorCode clRetainDevice(cl_device_id device);
        
        /// <summary>
        /// Decrements the device reference count.
        /// </summary>
        /// <param name="device">A cl_device_id that must be a sub-device.</param>
        /// <returns>Completion code.</returns>
        [DllImport(Library, EntryPoint = "clReleaseDevice")]
        public static extern ErrorCode clReleaseDevice(cl_device_id device);

        #endregion

        #region Platform Extension Function Access APIs

        /// <summary>
        /// Return the extension function address for the given platform.
        /// </summary>
        /// <param name="platform">The platform to query</param>
        /// <param name="func_name">The function address to query.</param>
        /// <returns> The address of the extension function named by func_name for a given platform. Returns NULL if the function is not supported.</returns>
        [DllImport(Library, EntryPoint = "clGetExtensionFunctionAddressForPlatform")]
        public static extern IntPtr clGetExtensionFunctionAddressForPlatform(cl_platform_id platform, [MarshalAs(UnmanagedType.LPStr)] string func_name);

        /// <summary>
        /// Retrieve the device and corresponding host timer values as a pair of atomically correlated unsigned 64-bit values. The first value 
        /// represents the current device counter (as given by CL_DEVICE_CORE_TIMER_KHR if supported), and the second value is the corresponding 
        /// host counter.
        /// </summary>
        /// <param name="device">The device whose timer should be read</param>
        /// <param name="device_timestamp">The current device timer value as given by CL_DEVICE_CORE_TIMER_KHR</param>
        /// <param name="host_timestamp">The host timer value corresponding to device_timestamp</param>
        /// <returns>A Return Code </returns>
        [DllImport(Library, EntryPoint = "clGetDeviceAndHostTimer")]
        public static extern ErrorCode clGetDeviceAndHostTimer(cl_device_id device, out ulong device_timestamp, out ulong host_timestamp);

        /// <summary>
        /// Retrieve the device's host timer value.
        /// </summary>
        /// <param name="device">The device whose timer should be read</param>
        /// <param name="host_timestamp">The host timer value as seen by clGetHostTimer.</param>
        /// <returns>A Return Code</returns>
        [DllImport(Library, EntryPoint = "clGetHostTimer")]
        public static extern ErrorCode clGetHostTimer(cl_device_id device, out ulong host_timestamp);

        #endregion


        #region Context APIs

        /// <summary>
        /// Creates a context.
        /// </summary>
        /// <param name="properties">Specifies a list of context property names and their corresponding values.</param>
        /// <param name="num_devices">The number of devices specified in the devices argument.</param>
        /// <param name="devices">A pointer to a list of unique devices.</param>
        /// <param name="pfn_notify">A function pointer to a notification routine.</param>
        /// <param name="user_data">Passed as the user_data argument when pfn_notify is invoked. This can be null.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid context.</returns>
        [DllImport(Library, EntryPoint = "clCreateContext")]
        public static extern cl_context clCreateContext([MarshalAs(UnmanagedType.LPArray)] [In] cl_context_properties[] properties, uint num_devices, [MarshalAs(UnmanagedType.LPArray)] [In] cl_device_id[] devices, IntPtr pfn_notify, IntPtr user_data, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates a context from device types.
        /// </summary>
        /// <param name="properties">Specifies a list of context property names and their corresponding values.</param>
        /// <param name="device_types">A bit-field that identifies the type of device.</param>
        /// <param name="pfn_notify">A function pointer to a notification routine.</param>
        /// <param name="user_data">Passed as the user_data argument when pfn_notify is invoked. This can be null.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid context.</returns>
        [DllImport(Library, EntryPoint = "clCreateContextFromType")]
        public static extern cl_context clCreateContextFromType([MarshalAs(UnmanagedType.LPArray)] [In] cl_context_properties[] properties, cl_device_type device_types, IntPtr pfn_notify, IntPtr user_data, out ErrorCode errcode_ret);

        /// <summary>
        /// Increments the context reference count.
        /// </summary>
        /// <param name="context">An OpenCL context.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clRetainContext")]
        public static extern ErrorCode clRetainContext(cl_context context);

        /// <summary>
        /// Decrements the context reference count.
        /// </summary>
        /// <param name="context">An OpenCL context.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clReleaseContext")]
        public static extern ErrorCode clReleaseContext(cl_context context);

        /// <summary>
        /// Returns information about the context.
        /// </summary>
        /// <param name="context">The context to be queried.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">A pointer to memory where the returned data should be stored.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetContextInfo")]
        public static extern ErrorCode clGetContextInfo(cl_context context, cl_context_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns information about the context.
        /// </summary>
        /// <param name="context">The context to be queried.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">A pointer to memory where the returned data should be stored.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetContextInfo")]
        public static extern ErrorCode clGetContextInfo(cl_context context, cl_context_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the context.
        /// </summary>
        /// <param name="context">The context to be queried.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">A pointer to memory where the returned data should be stored.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetContextInfo")]
        public static extern ErrorCode clGetContextInfo(cl_context context, cl_context_info param_name, size_t param_value_size, [Out] cl_device_id[] param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the context.
        /// </summary>
        /// <param name="context">The context to be queried.</param>
        /// <param name="param_name">The type of information that should be returned.</param>
        /// <param name="param_value_size">The number of bytes allocated to store the return data.</param>
        /// <param name="param_value">A pointer to memory where the returned data should be stored.</param>
        /// <param name="param_value_size_ret">The exact number of bytes being returned.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetContextInfo")]
        public static extern ErrorCode clGetContextInfo(cl_context context, cl_context_info param_name, size_t param_value_size, [Out] cl_context_properties[] param_value, [Out] IntPtr param_value_size_ret);

        #endregion

        #region Command-Queue APIs

        /// <summary>
        /// Creates a command-queue on a specific device.
        /// </summary>
        /// <param name="context">The context to use for this queue.</param>
        /// <param name="device">The device to associate with the queue. THe device must be associated with the context.</param>
        /// <param name="properties">Specifies a list of properties for the command-queue.</param>
        /// <param name="errorcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid command queue.</returns>
        [DllImport(Library, EntryPoint = "clCreateCommandQueueWithProperties")]
        public static extern cl_command_queue clCreateCommandQueueWithProperties(cl_context context, cl_device_id device, [MarshalAs(UnmanagedType.LPArray)][In] cl_command_queue_properties[] properties, out ErrorCode errorcode_ret);

        /// <summary>
        /// Increments the command_queue reference count.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue to retain.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clRetainCommandQueue")]
        public static extern ErrorCode clRetainCommandQueue(cl_command_queue command_queue);

        /// <summary>
        /// Decrements the command_queue reference count.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue to release.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clReleaseCommandQueue")]
        public static extern ErrorCode clReleaseCommandQueue(cl_command_queue command_queue);

        /// <summary>
        /// Returns information about the command-queue.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetCommandQueueInfo")]
        public static extern ErrorCode clGetCommandQueueInfo(cl_command_queue command_queue, cl_command_queue_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns information about the command-queue.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetCommandQueueInfo")]
        public static extern ErrorCode clGetCommandQueueInfo(cl_command_queue command_queue, cl_command_queue_info param_name, size_t param_value_size, out cl_context param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the command-queue.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetCommandQueueInfo")]
        public static extern ErrorCode clGetCommandQueueInfo(cl_command_queue command_queue, cl_command_queue_info param_name, size_t param_value_size, out cl_device_id param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the command-queue.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetCommandQueueInfo")]
        public static extern ErrorCode clGetCommandQueueInfo(cl_command_queue command_queue, cl_command_queue_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the command-queue.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetCommandQueueInfo")]
        public static extern ErrorCode clGetCommandQueueInfo(cl_command_queue command_queue, cl_command_queue_info param_name, size_t param_value_size, out cl_command_queue_properties param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the command-queue.
        /// </summary>
        /// <param name="command_queue">Specifies the command_queue being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetCommandQueueInfo")]
        public static extern ErrorCode clGetCommandQueueInfo(cl_command_queue command_queue, cl_command_queue_info param_name, size_t param_value_size, out cl_command_queue param_value, [Out] IntPtr param_value_size_ret);

        #endregion


        #region Memory Object APIs

        /// <summary>
        /// Enqueue commands to read from a buffer object to host memory.
        /// </summary>
        /// <param name="command_queue">Refers to the command-queue in which the read command will be queued.</param>
        /// <param name="buffer">The buffer object.</param>
        /// <param name="blocking_read">Indicates if the read operations are blocking or non-blocking.</param>
        /// <param name="offset">The offset in bytes in the buffer object to read.</param>
        /// <param name="cb">The size in bytes of data being read.</param>
        /// <param name="ptr">The pointer to buffer in host memory where data is to be read into.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of events to wait on.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueReadBuffer")]
        public static extern ErrorCode clEnqueueReadBuffer(cl_command_queue command_queue, cl_mem buffer, uint blocking_read, size_t offset, size_t cb, IntPtr ptr, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueue commands to read a 2D or 3D rectangular region from a buffer object to host memory.
        /// </summary>
        /// <param name="command_queue">Refers to the command-queue in which the read command will be queued.</param>
        /// <param name="buffer">The buffer object.</param>
        /// <param name="blocking_read">Indicates if the read operations are blocking or non-blocking.</param>
        /// <param name="buffer_origin">The (x, y, z) offset in the memory region associated with buffer</param>
        /// <param name="host_origin">The (x, y, z) offset in the memory region pointed to by ptr.</param>
        /// <param name="region">The (width, height, depth) in bytes of the 2D or 3D rectangle being read or written.</param>
        /// <param name="buffer_row_pitch">The length of each row in bytes to be used for the memory region associated with buffer.</param>
        /// <param name="buffer_slice_pitch">The length of each 2D slice in bytes to be used for the memory region associated with buffer.</param>
        /// <param name="host_row_pitch">The length of each row in bytes to be used for the memory region pointed to by ptr.</param>
        /// <param name="host_slice_pitch">The length of each 2D slice in bytes to be used for the memory region pointed to by ptr.</param>
        /// <param name="ptr">The pointer to buffer in host memory where data is to be read into.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of events to wait on.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueReadBufferRect")]
        public static extern ErrorCode clEnqueueReadBufferRect(cl_command_queue command_queue, cl_mem buffer, uint blocking_read, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] buffer_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] host_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, size_t buffer_row_pitch, size_t buffer_slice_pitch, size_t host_row_pitch, size_t host_slice_pitch, IntPtr ptr, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueue commands to write to a buffer object from host memory.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="buffer">A valid buffer object.</param>
        /// <param name="blocking_write">Indicates if the write operations are blocking or non-blocking.</param>
        /// <param name="offset">The offset in bytes in the buffer object to write.</param>
        /// <param name="size">The size in bytes of the data being written.</param>
        /// <param name="ptr">The pointer to buffer in host memory where data is to be written from.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular write command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueWriteBuffer")]
        public static extern ErrorCode clEnqueueWriteBuffer(cl_command_queue command_queue, cl_mem buffer, uint blocking_write, size_t offset, size_t size, IntPtr ptr, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);
        
        /// <summary>
        /// Enqueue commands to write a 2D or 3D rectangular region buffer object to host memory.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="buffer">A valid buffer object.</param>
        /// <param name="blocking_write">Indicates if the write operations are blocking or non-blocking.</param>
        /// <param name="buffer_origin">The (x, y, z) offset in the memory region associated with buffer</param>
        /// <param name="host_origin">The (x, y, z) offset in the memory region pointed to by ptr.</param>
        /// <param name="region">The (width, height, depth) in bytes of the 2D or 3D rectangle being read or written.</param>
        /// <param name="buffer_row_pitch">The length of each row in bytes to be used for the memory region associated with buffer.</param>
        /// <param name="buffer_slice_pitch">The length of each 2D slice in bytes to be used for the memory region associated with buffer.</param>
        /// <param name="host_row_pitch">The length of each row in bytes to be used for the memory region pointed to by ptr.</param>
        /// <param name="host_slice_pitch">The length of each 2D slice in bytes to be used for the memory region pointed to by ptr.</param>
        /// <param name="ptr">The pointer to buffer in host memory where data is to be written from.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular write command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueWriteBufferRect")]
        public static extern ErrorCode clEnqueueWriteBufferRect(cl_command_queue command_queue, cl_mem buffer, uint blocking_write, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] buffer_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] host_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, size_t buffer_row_pitch, size_t buffer_slice_pitch, size_t host_row_pitch, size_t host_slice_pitch, IntPtr ptr,uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueue commands to fill a buffer object with a pattern of a given pattern size.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="buffer">A valid buffer object.</param>
        /// <param name="pattern">A pointer to the data pattern of size pattern_size in bytes.</param>
        /// <param name="pattern_size">The size in bytes of the data pattern.</param>
        /// <param name="offset">The location in bytes of the region being filled.</param>
        /// <param name="size">The size in bytes of the region being filled.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of events to wait on.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueFillBuffer")]
        public static extern ErrorCode clEnqueueFillBuffer(cl_command_queue command_queue, cl_mem buffer, IntPtr pattern, size_t pattern_size, size_t offset, size_t size, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to copy a buffer object to another buffer object.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="src_buffer">A valid buffer object.</param>
        /// <param name="dst_buffer">A valid buffer object.</param>
        /// <param name="src_offset">The offset in bytes of where to begin copying data from src_buffer.</param>
        /// <param name="dst_offset">The offset in bytes of where to begin copying data to dst_buffer.</param>
        /// <param name="size">Size in bytes to copy to src_buffer to dst_buffer.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueCopyBuffer")]
        public static extern ErrorCode clEnqueueCopyBuffer(cl_command_queue command_queue, cl_mem src_buffer, cl_mem dst_buffer, size_t src_offset, size_t dst_offset, size_t size, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to copy a rectangular region from a buffer object to another buffer object.
        /// </summary>
        /// <param name="src_buffer">A valid buffer object.</param>
        /// <param name="dst_buffer">A valid buffer object.</param>
        /// <param name="src_origin">The (x, y, z) offset in the memory region associated with src_buffer.</param>
        /// <param name="dst_origin">The (x, y, z) offset in the memory region associated with dst_buffer.</param>
        /// <param name="region">The (width, height, depth) in bytes of the 2D or 3D rectangle being copied.</param>
        /// <param name="src_row_pitch">The length of each row in bytes to be used for the memory region associated with src_buffer.</param>
        /// <param name="src_slice_pitch">The length of each 2D slice in bytes to be used for the memory region associated with src_buffer.</param>
        /// <param name="dst_row_pitch">The length of each row in bytes to be used for the memory region associated with dst_buffer.</param>
        /// <param name="dst_slice_pitch">The length of each 2D slice in bytes to be used for the memory region associated with dst_buffer.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueCopyBufferRect")]
        public static extern ErrorCode clEnqueueCopyBufferRect(cl_command_queue command_queue, cl_mem src_buffer, cl_mem dst_buffer, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] src_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] dst_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, size_t src_row_pitch, size_t src_slice_pitch, size_t dst_row_pitch, size_t dst_slice_pitch, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueue commands to read from an image or image array object to host memory.
        /// </summary>
        /// <param name="image">An image object to be read from.</param>
        /// <param name="blocking_read">Indicates if the read operations are blocking or non-blocking.</param>
        /// <param name="origin">The (x, y, z) offset in the memory region associated with image.</param>
        /// <param name="region">The (width, height, depth) in bytes of the 2D or 3D rectangle being read from image.</param>
        /// <param name="row_pitch">The length of each row in bytes to be used for the memory region associated with image.</param>
        /// <param name="slice_pitch">The length of each 2D slice in bytes to be used for the memory region associated with image.</param>
        /// <param name="ptr">The pointer to a buffer in host memory where image data is to be read into.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueReadImage")]
        public static extern ErrorCode clEnqueueReadImage(cl_command_queue command_queue, cl_mem image, uint blocking_read, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, size_t row_pitch, size_t slice_pitch, IntPtr ptr, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueue commands to read from an image or image array object to host memory.
        /// </summary>
        /// <param name="image">An image object to be read from.</param>
        /// <param name="blocking_write">Indicates if the read operations are blocking or non-blocking.</param>
        /// <param name="origin">The (x, y, z) offset in the memory region associated with image.</param>
        /// <param name="region">The (width, height, depth) in bytes of the 2D or 3D rectangle being read or written.</param>
        /// <param name="input_row_pitch">The length of each row in bytes.</param>
        /// <param name="input_slice_pitch">The length of each 2D slice in bytes. For a 2D image, this value must be 0.</param>
        /// <param name="ptr">The pointer to buffer in host memory where data is to be read into.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueWriteImage")]
        public static extern ErrorCode clEnqueueWriteImage(cl_command_queue command_queue, cl_mem image, uint blocking_write, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, size_t input_row_pitch, size_t input_slice_pitch, IntPtr ptr, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueue command to fill an image object with a specific color.
        /// </summary>
        /// <param name="image">An image object to be filled.</param>
        /// <param name="fill_color">The fill color.</param>
        /// <param name="origin">The (x, y, z) offset in the memory region associated with image.</param>
        /// <param name="region">The (width, height, depth) in bytes of the 2D or 3D rectangle being filled.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueFillImage")]
        public static extern ErrorCode clEnqueueFillImage(cl_command_queue command_queue, cl_mem image, IntPtr fill_color, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to copy images from one image object to another image object.
        /// </summary>
        /// <param name="src_image">A valid source image.</param>
        /// <param name="dst_image">A valid destination image.</param>
        /// <param name="src_origin">The (x, y, z) offset in the source image.</param>
        /// <param name="dst_origin">The (x, y, z) offset in the destination image.</param>
        /// <param name="region">The (width, height, depth) in bytes.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueCopyImage")]
        public static extern ErrorCode clEnqueueCopyImage(cl_command_queue command_queue, cl_mem src_image, cl_mem dst_image, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] src_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] dst_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to copy images to a buffer object.
        /// </summary>
        /// <param name="src_image">A valid source image.</param>
        /// <param name="dst_buffer">A valid destination buffer.</param>
        /// <param name="src_origin">The (x, y, z) offset in the source image.</param>
        /// <param name="region">The (width, height, depth) in bytes.</param>
        /// <param name="dst_offset">The offset in bytes of where to begin copying data from the destination buffer.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueCopyImageToBuffer")]
        public static extern ErrorCode clEnqueueCopyImageToBuffer(cl_command_queue command_queue, cl_mem src_image, cl_mem dst_buffer, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] src_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, size_t dst_offset, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to copy a buffer object to an image object. 
        /// </summary>
        /// <param name="src_image">A valid source image.</param>
        /// <param name="dst_buffer">A valid destination buffer.</param>
        /// <param name="src_offset">The offset in bytes of where to begin copying data from the source buffer.</param>
        /// <param name="dst_origin">The (x, y, z) offset in the destination image.</param>
        /// <param name="region">The (width, height, depth) in bytes.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueCopyBufferToImage")]
        public static extern ErrorCode clEnqueueCopyBufferToImage(cl_command_queue command_queue, cl_mem src_image, cl_mem dst_buffer, size_t src_offset, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] dst_origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to map a region of the buffer object given by buffer into the host address space and returns a pointer to this mapped region.
        /// </summary>
        /// <param name="buffer">A valid buffer object.</param>
        /// <param name="blocking_map">Indicates if the map operations are blocking or non-blocking.</param>
        /// <param name="map_flags">Return mapped region for reading or writing.</param>
        /// <param name="offset">The offset in bytes of the region in the buffer object.</param>
        /// <param name="size">The size of the region being mapped.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueMapBuffer")]
        public static extern IntPtr clEnqueueMapBuffer(cl_command_queue command_queue, cl_mem buffer, uint blocking_map, cl_map_flags map_flags, size_t offset, size_t size, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer, out ErrorCode errcode_ret);

        /// <summary>
        /// Enqueues a command to map a region of an image object into the host address space and returns a pointer to this mapped region.
        /// </summary>
        /// <param name="image">A valid image object.</param>
        /// <param name="blocking_map">Indicates if the map operations are blocking or non-blocking.</param>
        /// <param name="map_flags">Return mapped region for reading or writing.</param>
        /// <param name="origin">The (x, y, z) offset in the image.</param>
        /// <param name="region">The (width, height, depth) in bytes of the region being mapped.</param>
        /// <param name="image_row_pitch">The size in bytes of each row of the mapped 2D or 3D region of the image.</param>
        /// <param name="image_slice_pitch">The size in bytes of each 2D slice of the mapped 3D region of the image.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueMapImage")]
        public static extern IntPtr clEnqueueMapImage(cl_command_queue command_queue, cl_mem image, uint blocking_map, cl_map_flags map_flags, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] origin, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)] size_t[] region, size_t image_row_pitch, size_t image_slice_pitch, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer, out ErrorCode errcode_ret);

        /// <summary>
        /// Enqueues a command to unmap a previously mapped region of a memory object. This unmapped region will be valid for both the host and the device.
        /// </summary>
        /// <param name="memobj">A valid memory object.</param>
        /// <param name="mapped_ptr">The host address returned by a previous call to clEnqueueMapBuffer or clEnqueueMapImage for memobj.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueUnmapMemObject")]
        public static extern ErrorCode clEnqueueUnmapMemObject(cl_command_queue command_queue, cl_mem memobj, IntPtr mapped_ptr, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to indicate which device a set of memory objects should be associated with.
        /// </summary>
        /// <param name="command_queue">A valid command queue.</param>
        /// <param name="num_mem_objects">The number of memory objects specified.</param>
        /// <param name="mem_objects">An array of memory objects.</param>
        /// <param name="flags">A bit-field that is used to specify the object.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueMigrateMemObjects")]
        public static extern ErrorCode clEnqueueMigrateMemObjects(cl_command_queue command_queue, uint num_mem_objects, cl_mem[] mem_objects, cl_mem_migration_flags flags, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        #endregion

        #region Execution Control and Profiling

        /// <summary>
        /// Enqueues a command to execute a kernel on a device. The work-group size is determined by the number of work-items specified in local_work_size.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="work_dim">The number of dimensions used to specify the global work-items and work-items in the work-group.</param>
        /// <param name="global_work_offset">Must currently be NULL.</param>
        /// <param name="global_work_size">Points to an array of work_dim unsigned values that describe the number of global work-items in work_dim dimensions that will execute the kernel function</param>
        /// <param name="local_work_size">Points to an array of work_dim unsigned values that describe the number of work-items that make-up a work-group (also referred to as the size of the work-group) that will execute kernel_func.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueNDRangeKernel")]
        public static extern ErrorCode clEnqueueNDRangeKernel(cl_command_queue command_queue, cl_kernel kernel, uint work_dim, size_t[] global_work_offset, size_t[] global_work_size, size_t[] local_work_size, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to execute a native C/C++ function not compiled using the OpenCL compiler.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="user_func">A pointer to a host-callable user function.</param>
        /// <param name="args">A pointer to the user-supplied function to be called.</param>
        /// <param name="cb_args">The size in bytes of the memory pointed to by args.</param>
        /// <param name="num_mem_objects">The number of buffer objects that are passed in args.</param>
        /// <param name="mem_list">A list of valid buffer objects.</param>
        /// <param name="args_mem_loc">Pointers to appropriate locations that args points to where memory object handles are stored.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueNativeKernel")]
        public static extern ErrorCode clEnqueueNativeKernel(cl_command_queue command_queue, IntPtr user_func, IntPtr args, size_t cb_args, uint num_mem_objects, cl_mem[] mem_list, IntPtr[] args_mem_loc, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// The clEnqueueMarkerWithWaitList command will enqueue a marker command to command_queue.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="num_events_in_wait_list">Shall be 0 or greater.</param>
        /// <param name="event_wait_list">Specify events that need to complete before this particular command can be executed.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueMarkerWithWaitList")]
        public static extern ErrorCode clEnqueueMarkerWithWaitList(cl_command_queue command_queue, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        ///The clEnqueueBarrierWithWaitList command will enqueue a barrier command which waits for a list of events to complete before any future commands     
        ///can be executed.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="num_events_in_wait_list">Shall be 0 or greater.</param>
        /// <param name="event_wait_list">Specify events that need to complete before this particular command can be executed.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueBarrierWithWaitList")]
        public static extern ErrorCode clEnqueueBarrierWithWaitList(cl_command_queue command_queue, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        #endregion

        #region Shared Virtual Memory Functions

        /// <summary>
        /// Enqueues a command to free a shared virtual memory allocation.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="num_svm_pointer">An array of host pointers to be freed.</param>
        /// <param name="svm_pointers">An array of host pointers to be freed.</param>
        /// <param name="pfn_free_func">A callback function that will be called to free each of the SVM pointers in svm_pointers.</param>
        /// <param name="user_data">Will be passed as the user_data argument when pfn_free_func is called.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint ="clEnqueueSVMFree")]
        public static extern ErrorCode clEnqueueSVMFree(cl_command_queue command_queue, uint num_svm_pointer, IntPtr[] svm_pointers, IntPtr pfn_free_func, IntPtr user_data, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to do a memcpy operation. 
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="blocking_copy">Indicates if this is a blocking call.</param>
        /// <param name="dst_ptr">The destination host pointer.</param>
        /// <param name="src_ptr">The destination host pointer.</param>
        /// <param name="size">The size in bytes.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueSVMMemcpy")]
        public static extern ErrorCode clEnqueueSVMMemcpy(cl_command_queue command_queue, uint blocking_copy, IntPtr dst_ptr, IntPtr src_ptr, size_t size, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to fill a region in memory with a pattern of a given size.
        /// The behavior of this command is similar to that of clEnqueueFillBuffer) with the difference that the region being enqueued for filling is accessible through a shared virtual memory (SVM) host pointer. 
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="svm_ptr">The host pointer of the region to fill.</param>
        /// <param name="pattern">A pointer to the data pattern of size pattern_size in bytes.</param>
        /// <param name="pattern_size">The size in bytes of the data pattern.</param>
        /// <param name="size">The size in bytes of the region to be filled with pattern. It must be a multiple of pattern_size.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueSVMMemFill")]
        public static extern ErrorCode clEnqueueSVMMemFill(cl_command_queue command_queue, IntPtr svm_ptr, IntPtr pattern, size_t pattern_size, size_t size, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command that will allow the host to update a region of a SVM buffer.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="blocking_map">Indicates if the map operation is blocking.</param>
        /// <param name="flags">A bit-field.</param>
        /// <param name="svm_ptr">A host pointer.</param>
        /// <param name="size">The size in bytes of the region that is to be mapped.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueSVMMap")]
        public static extern ErrorCode clEnqueueSVMMap(cl_command_queue command_queue, uint blocking_map, cl_map_flags flags, IntPtr svm_ptr, size_t size, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Enqueues a command to indicate that the host has completed updating the region given by svm_ptr.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="svm_ptr">A host pointer.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.
        ///</returns>
        [DllImport(Library, EntryPoint = "clEnqueueSVMUnmap")]
        public static extern ErrorCode clEnqueueSVMUnmap(cl_command_queue command_queue, IntPtr svm_ptr, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Provides hints to the runtime library on associations between devices and SVM memory regions to be used by the device. 
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="num_svm_pointers">The length of the svm_pointers and size arrays.</param>
        /// <param name="svm_pointers">A list of SVM pointers.</param>
        /// <param name="sizes">An array of sizes. A value of NULL indicates that all allocations starting at an allocation interval (a<=p<a+len) containing any pointer p in the svm_pointers array will be migrated.</param>
        /// <param name="flags">Is a bit-field.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueSVMMigrateMem")]
        public static extern ErrorCode clEnqueueSVMMigrateMem(cl_command_queue command_queue, uint num_svm_pointers, IntPtr[] svm_pointers, size_t[] sizes, cl_mem_migration_flags flags, uint num_events_in_wait_list, [MarshalAs(UnmanagedType.LPArray)] cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);

        /// <summary>
        /// Issues all previously queued OpenCL commands in a command-queue to the device associated with the command-queue. 
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clFlush")]
        public static extern ErrorCode clFlush(cl_command_queue command_queue);

        /// <summary>
        /// Blocks until all previously queued OpenCL commands in a command-queue are issued to the associated device and have completed.
        /// </summary>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clFinish")]
        public static extern ErrorCode clFinish(cl_command_queue command_queue);

        #endregion

        #region Program Object APIs

        /// <summary>
        /// Creates a program object for a context, and loads the source code specified in a text file into the program object.
        /// </summary>
        /// <param name="context">A valid OpenCL context.</param>
        /// <param name="count">Number of pointers in the array.</param>
        /// <param name="strings">The actual source code.</param>
        /// <param name="lengths">The lines of code.</param>
        /// <param name="errorcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid program object.</returns>
        [DllImport(Library, EntryPoint = "clCreateProgramWithSource")]
        public static extern cl_program clCreateProgramWithSource(cl_context context, uint count,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)]
            string[] strings, size_t[] lengths, out ErrorCode errorcode_ret);

        /// <summary>
        /// Creates a program object for a context, and loads the binary bits specified by binary into the program object.
        /// </summary>
        /// <param name="context">A valid OpenCL context.</param>
        /// <param name="num_devices">The number of devices associated with program.</param>
        /// <param name="device_list">A pointer to a list of devices that are in context.</param>
        /// <param name="lengths">An array of the size in bytes of the program binaries to be loaded for devices specified by device_list.</param>
        /// <param name="binaries">A pointer to the program binaries for each device.</param>
        /// <param name="binary_status">The status for loading the program binaries for each device specified in device_list.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid program object.</returns>
        [DllImport(Library, EntryPoint = "clCreateProgramWithBinary")]
        public static extern cl_program clCreateProgramWithBinary(cl_context context, uint num_devices, cl_device_id[] device_list, size_t[] lengths, IntPtr[] binaries, [Out] ErrorCode[] binary_status, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates a program object for a context, and loads the binary bits specified by binary into the program object.
        /// </summary>
        /// <param name="context">A valid OpenCL context.</param>
        /// <param name="num_devices">The number of devices associated with program.</param>
        /// <param name="device_list">A pointer to a list of devices that are in context.</param>
        /// <param name="kernel_names">The name of the built-in kernel where each name is has a unique name.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid program object.</returns>
        [DllImport(Library, EntryPoint = "clCreateProgramWithBuiltInKernels")]
        public static extern cl_program clCreateProgramWithBuiltInKernels(cl_context context, uint num_devices, cl_device_id[] device_list, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] kernel_names, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates a program object for a context, and loads code into the program object.
        /// </summary>
        /// <param name="context">A valid OpenCL context.</param>
        /// <param name="il">Points to intermediate language (IL) code loaded into memory.</param>
        /// <param name="length">The length of the intermediate language.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid program object.</returns>
        [DllImport(Library, EntryPoint = "clCreateProgramWithIL")]
        public static extern cl_program clCreateProgramWithIL(cl_context context, IntPtr il, size_t length, out ErrorCode errcode_ret);

        /// <summary>
        /// Increments the program reference count.
        /// </summary>
        /// <param name="program">A program object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clRetainProgram")]
        public static extern ErrorCode clRetainProgram(cl_program program);

        /// <summary>
        /// Decrements the program reference count.
        /// </summary>
        /// <param name="program">A program object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clReleaseProgram")]
        public static extern ErrorCode clReleaseProgram(cl_program program);

        /// <summary>
        /// Builds (compiles and links) a program executable from the program source or binary.
        /// </summary>
        /// <param name="program">A valid program object.</param>
        /// <param name="num_devices">The number of devices listed in device_list.</param>
        /// <param name="device_list">A pointer to a list of devices associated with program.</param>
        /// <param name="options"> Command-line build options.</param>
        /// <param name="pfn_notify">A function pointer to a notification routine.</param>
        /// <param name="user_data">Passed as an argument when pfn_notify is called.</param>
        ///<returns> A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clBuildProgram")]
        public static extern ErrorCode clBuildProgram(cl_program program, uint num_devices, [In] [MarshalAs(UnmanagedType.LPArray)] cl_device_id[] device_list, [MarshalAs(UnmanagedType.LPStr)] string options, IntPtr pfn_notify, IntPtr user_data);

        /// <summary>
        /// Builds (compiles and links) a program executable from the program source or binary.
        /// </summary>
        /// <param name="program">A valid program object.</param>
        /// <param name="num_devices">The number of devices listed in device_list.</param>
        /// <param name="device_list">A pointer to a list of devices associated with program.</param>
        /// <param name="options"> Command-line build options.</param>
        /// <param name="num_input_headers">Specify the number of programs that describe headers in the array input_headers.</param>
        /// <param name="input_headers">A pointer to an array that identifies the program objects that are headers used by the program.</param>
        /// <param name="header_include_names">An array that has a one to one correspondence with input_headers and specifies the name that is used in source to reference the program header in input_headers.</param>
        /// <param name="pfn_notify">A function pointer to a notification routine.</param>
        /// <param name="user_data">Passed as an argument when pfn_notify is called.</param>
        ///<returns> A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clCompileProgram")]
        public static extern ErrorCode clCompileProgram(cl_program program, uint num_devices, [In] [MarshalAs(UnmanagedType.LPArray)] cl_device_id[] device_list, [MarshalAs(UnmanagedType.LPStr)] string options, uint num_input_headers, [In] [MarshalAs(UnmanagedType.LPArray)] cl_program[] input_headers, [In] string[] header_include_names, IntPtr pfn_notify, IntPtr user_data);

        /// <summary>
        /// Links a set of compiled program objects to create an executable that is loaded onto one or more devices.
        /// </summary>
        /// <param name="context">A valid OpenCL context.</param>
        /// <param name="num_devices">The number of devices listed in device_list.</param>
        /// <param name="device_list">A pointer to a list of devices associated with program.</param>
        /// <param name="options"> Command-line build options.</param>
        /// <param name="num_input_programs">The number of programs in the array input_programs.</param>
        /// <param name="input_programs">A pointer to an array of compiled and/or library program objects that are linked together.</param>
        /// <param name="pfn_notify">A function pointer to a notification routine.</param>
        /// <param name="user_data">Passed as an argument when pfn_notify is called.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        ///<returns>A valid non-zero program object.</returns>
        [DllImport(Library, EntryPoint = "clLinkProgram")]
        public static extern cl_program clLinkProgram(cl_context context, uint num_devices, [In] [MarshalAs(UnmanagedType.LPArray)] cl_device_id[] device_list, [MarshalAs(UnmanagedType.LPStr)] string options, uint num_input_programs, [In] [MarshalAs(UnmanagedType.LPArray)] cl_program[] input_programs, IntPtr pfn_notify, IntPtr user_data, out ErrorCode errcode_ret);

        /// <summary>
        /// Registers a user callback function for a specific program object.
        /// </summary>
        /// <param name="program">A program object.</param>
        /// <param name="pfn_notify">A function pointer to a notification routine.</param>
        /// <param name="user_data">Passed as an argument when pfn_notify is called.</param>
        ///<returns> A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clSetProgramReleaseCallback")]
        public static extern ErrorCode clSetProgramReleaseCallback(cl_program program, IntPtr pfn_notify,IntPtr user_data);

        /// <summary>
        /// Sets the value of a specialization constant.
        /// </summary>
        /// <param name="program">A valid program object created by clCreateProgramWithIL created from an intermediate language.</param>
        /// <param name="spec_id">The ID of the specialization constant.</param>
        /// <param name="spec_size">The size in bytes of the specialization constant value pointed to by spec_value.</param>
        /// <param name="spec_value">A pointer to a data buffer containing the value of the specialization constant.</param>
        ///<returns> A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clSetProgramSpecializationConstant")]
        public static extern ErrorCode clSetProgramSpecializationConstant(cl_program program, uint spec_id, size_t spec_size, IntPtr spec_value);

        /// <summary>
        /// Allows the implementation to release the resources allocated by the OpenCL compiler for platform.
        /// </summary>
        /// <param name="platform">The platform including the OpenCL compiler.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clUnloadPlatformCompiler")]
        public static extern ErrorCode clUnloadPlatformCompiler(cl_platform_id platform);

        /// <summary>
        /// Returns information about the program object.
        /// </summary>
        /// <param name="program">Specifies the program object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetProgramInfo")]
        public static extern ErrorCode clGetProgramInfo(cl_program program, cl_program_build_info param_name, size_t param_value_size, IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns build information for each device in the program object.
        /// </summary>
        /// <param name="program">Specifies the program object being queried.</param>
        /// <param name="device">Specifies the program object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetProgramBuildInfo")]
        public static extern ErrorCode clGetProgramBuildInfo(cl_program program, cl_device_id device, cl_program_build_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns build information for each device in the program object.
        /// </summary>
        /// <param name="program">Specifies the program object being queried.</param>
        /// <param name="device">Specifies the program object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetProgramBuildInfo")]
        public static extern ErrorCode clGetProgramBuildInfo(cl_program program, cl_device_id device, cl_program_build_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPStr)][Out] StringBuilder param_value, [Out] IntPtr param_value_size_ret);

        #endregion

        #region Kernel APIs

        /// <summary>
        /// Creates a kernel object.
        /// </summary>
        /// <param name="program">Specifies the program object being queried.</param>
        /// <param name="kernel_name">A function name in the program source that has been declared with the __kernel qualifier and is empty.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid kernel object.</returns>
        [DllImport(Library, EntryPoint ="clCreateKernel")]
        public static extern cl_kernel clCreateKernel(cl_program program, [MarshalAs(UnmanagedType.LPStr)] [In] string kernel_name, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates a kernel object.
        /// </summary>
        /// <param name="program">Specifies the program object being queried.</param>
        /// <param name="num_kernels">Will be the number of kernels returned by clCreateKernelsInProgram.</param>
        /// <param name="kernels">A buffer that can store num_kernels cl_kernel values or null.</param>
        /// <param name="num_kernels_ret">The number of kernels in program or the number of kernels allocated in kernels if kernels is not null.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clCreateKernelsInProgram")]
        public static extern ErrorCode clCreateKernelsInProgram(cl_program program, uint num_kernels, [MarshalAs(UnmanagedType.LPArray)] [In] cl_kernel[] kernels, out uint num_kernels_ret);
        
        /// <summary>
        /// Creates a kernel object.
        /// </summary>
        /// <param name="program">Specifies the program object being queried.</param>
        /// <param name="num_kernels">Will be the number of kernels returned by clCreateKernelsInProgram.</param>
        /// <param name="kernels">A buffer that can store num_kernels cl_kernel values or null.</param>
        /// <param name="num_kernels_ret">The number of kernels in program or the number of kernels allocated in kernels if kernels is not null.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clCreateKernelsInProgram")]
        public static extern ErrorCode clCreateKernelsInProgram(cl_program program, uint num_kernels, [MarshalAs(UnmanagedType.LPArray)] [In] cl_kernel[] kernels, [Out] IntPtr num_kernels_ret);

        /// <summary>
        /// Creates a new kernel based on an existing source kernel.
        /// </summary>
        /// <param name="source_kernel">The source kernel.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid kernel object.</returns>
        [DllImport(Library, EntryPoint = "clCloneKernel")]
        public static extern cl_kernel clCloneKernel(cl_kernel source_kernel, out ErrorCode errcode_ret);

        /// <summary>
        /// Increments the kernel reference count.
        /// </summary>
        /// <param name="kernel">A kernel object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clRetainKernel")]
        public static extern ErrorCode clRetainKernel(cl_kernel kernel);

        /// <summary>
        /// Decrements the kernel reference count.
        /// </summary>
        /// <param name="kernel">A kernel object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clReleaseKernel")]
        public static extern ErrorCode clReleaseKernel(cl_kernel kernel);

        /// <summary>
        /// Used to set the argument value for a specific argument of a kernel.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="arg_index">Specifies the argument index.</param>
        /// <param name="arg_size">Specifies the size of the argument value.</param>
        /// <param name="arg_value"> A pointer to data that should be used as the argument value for argument specified by arg_index.</param>
        ///<returns> A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clSetKernelArg")]
        public static extern ErrorCode clSetKernelArg(cl_kernel kernel, uint arg_index, size_t arg_size, IntPtr arg_value);

        /// <summary>
        /// Used to pass a pointer to a shared virtual memory (SVM) allocation as the argument value for a kernel's argument declared to be a pointer to a global or constant memory.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="arg_index">Specifies the argument index.</param>
        /// <param name="arg_value">A pointer to the SVM allocation that is to be used as the argument value for argument specified by arg_index.</param>
        ///<returns> A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clSetKernelArgSVMPointer")]
        public static extern ErrorCode clSetKernelArgSVMPointer(cl_kernel kernel, uint arg_index, IntPtr arg_value);

        /// <summary>
        /// Used to pass additional information other than argument values to a kernel.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="param_name">Specifies information about what is being queried by param_value.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed to by param_value.</param>
        /// <param name="param_value">The execution information for a kernel.</param>
        ///<returns> A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clSetKernelExecInfo")]
        public static extern ErrorCode clSetKernelExecInfo(cl_kernel kernel, cl_kernel_exec_info param_name, size_t param_value_size, IntPtr param_value);

        /// <summary>
        /// Returns information about the kernel object.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelInfo")]
        public static extern ErrorCode clGetKernelInfo(cl_kernel kernel, cl_kernel_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns information about the kernel object.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelInfo")]
        public static extern ErrorCode clGetKernelInfo(cl_kernel kernel, cl_kernel_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the kernel object.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelInfo")]
        public static extern ErrorCode clGetKernelInfo(cl_kernel kernel, cl_kernel_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPStr)][Out] System.Text.StringBuilder param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the kernel object.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelInfo")]
        public static extern ErrorCode clGetKernelInfo(cl_kernel kernel, cl_kernel_info param_name, size_t param_value_size, out cl_context param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the kernel object.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelInfo")]
        public static extern ErrorCode clGetKernelInfo(cl_kernel kernel, cl_kernel_info param_name, size_t param_value_size, out cl_program param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the arguments of a kernel.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="arg_indx">The argument index.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelArgInfo")]
        public static extern ErrorCode clGetKernelArgInfo(cl_kernel kernel, uint arg_indx, cl_kernel_arg_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns information about the arguments of a kernel.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="arg_indx">The argument index.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelArgInfo")]
        public static extern ErrorCode clGetKernelArgInfo(cl_kernel kernel, uint arg_indx, cl_kernel_arg_info param_name, size_t param_value_size, out cl_kernel_arg_address_qualifier param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the arguments of a kernel.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="arg_indx">The argument index.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelArgInfo")]
        public static extern ErrorCode clGetKernelArgInfo(cl_kernel kernel, uint arg_indx, cl_kernel_arg_info param_name, size_t param_value_size, out cl_kernel_arg_access_qualifier param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the arguments of a kernel.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="arg_indx">The argument index.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelArgInfo")]
        public static extern ErrorCode clGetKernelArgInfo(cl_kernel kernel, uint arg_indx, cl_kernel_arg_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPStr)][Out] System.Text.StringBuilder param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the arguments of a kernel.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="arg_indx">The argument index.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelArgInfo")]
        public static extern ErrorCode clGetKernelArgInfo(cl_kernel kernel, uint arg_indx, cl_kernel_arg_info param_name, size_t param_value_size, out cl_kernel_arg_type_qualifier param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Return information about the kernel that is executed on a device.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="device">A device associated with the kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        [DllImport(Library, EntryPoint = "clGetKernelWorkGroupInfo")]
        public static extern ErrorCode clGetKernelWorkGroupInfo(cl_kernel kernel, cl_device_id device, cl_kernel_work_group_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Return information about the kernel that is executed on a device.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="device">A device associated with the kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        [DllImport(Library, EntryPoint = "clGetKernelWorkGroupInfo")]
        public static extern ErrorCode clGetKernelWorkGroupInfo(cl_kernel kernel, cl_device_id device, cl_kernel_work_group_info param_name, size_t param_value_size, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)][Out] uint[] param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Return information about the kernel that is executed on a device.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="device">A device associated with the kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        [DllImport(Library, EntryPoint = "clGetKernelWorkGroupInfo")]
        public static extern ErrorCode clGetKernelWorkGroupInfo(cl_kernel kernel, cl_device_id device, cl_kernel_work_group_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Return information about the kernel that is executed on a device.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="device">A device associated with the kernel object.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        [DllImport(Library, EntryPoint = "clGetKernelWorkGroupInfo")]
        public static extern ErrorCode clGetKernelWorkGroupInfo(cl_kernel kernel, cl_device_id device, cl_kernel_work_group_info param_name, size_t param_value_size, out ulong param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about a kernel specific to a sub-group in an ND-range that is executed on a device.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="device">A device associated with kernel.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="input_value_size">Specifies the size in bytes of memory pointed by input_value.</param>
        /// <param name="input_value">Pointer to values to be used for param_name.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">Pointer to memory where appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of data being queried by param_value.</param>
        /// <returns>CL_SUCCESS if function is executed successfully or a result detailing why not.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelSubGroupInfo")]
        public static extern ErrorCode clGetKernelSubGroupInfo(cl_kernel kernel, cl_device_id device, cl_kernel_sub_group_info param_name, size_t input_value_size, uint[] input_value, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns information about a kernel specific to a sub-group in an ND-range that is executed on a device.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="device">A device associated with kernel.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="input_value_size">Specifies the size in bytes of memory pointed by input_value.</param>
        /// <param name="input_value">Pointer to values to be used for param_name.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">Pointer to memory where appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of data being queried by param_value.</param>
        /// <returns>CL_SUCCESS if function is executed successfully or a result detailing why not.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelSubGroupInfo")]
        public static extern ErrorCode clGetKernelSubGroupInfo(cl_kernel kernel, cl_device_id device, cl_kernel_sub_group_info param_name, size_t input_value_size, uint[] input_value, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about a kernel specific to a sub-group in an ND-range that is executed on a device.
        /// </summary>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="device">A device associated with kernel.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="input_value_size">Specifies the size in bytes of memory pointed by input_value.</param>
        /// <param name="input_value">Pointer to values to be used for param_name.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">Pointer to memory where appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of data being queried by param_value.</param>
        /// <returns>CL_SUCCESS if function is executed successfully or a result detailing why not.</returns>
        [DllImport(Library, EntryPoint = "clGetKernelSubGroupInfo")]
        public static extern ErrorCode clGetKernelSubGroupInfo(cl_kernel kernel, cl_device_id device, cl_kernel_sub_group_info param_name, size_t input_value_size, uint[] input_value, size_t param_value_size, [Out] uint[] param_value, [Out] IntPtr param_value_size_ret);

        #endregion

        #region Memory Object APIs

        /// <summary>
        /// Creates a buffer object.
        /// </summary>
        /// <param name="context">A valid OpenCL context used to create the buffer object.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the memory object being created.</param>
        /// <param name="size">The size in bytes of the buffer memory object to be allocated.</param>
        /// <param name="host_ptr">A pointer to the buffer data that would be used to initialize the buffer data.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid non-zero buffer object.</returns>
        [DllImport(Library, EntryPoint = "clCreateBuffer")]
        public static extern cl_mem clCreateBuffer(cl_context context, cl_mem_flags flags, size_t size, IntPtr host_ptr, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates a buffer object that represents a region in an existing buffer object.
        /// </summary>
        /// <param name="buffer">A valid non-sub-buffer object.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the memory object being created.</param>
        /// <param name="buffer_create_type">Describes the type of buffer object to be created.</param>
        /// <param name="buffer_create_info">Describes the buffer information.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid buffer object.</returns>
        [DllImport(Library, EntryPoint = "clCreateSubBuffer")]
        public static extern cl_mem clCreateSubBuffer(cl_mem buffer, cl_mem_flags flags, cl_buffer_create_type buffer_create_type, ref cl_buffer_region buffer_create_info, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates an image object.
        /// </summary>
        /// <param name="context">A valid OpenCL context in which the image object is to be created.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the memory object being created.</param>
        /// <param name="image_format">The image format descriptor specifying the layout and format of the image data.</param>
        /// <param name="image_desc">The image descriptor.</param>
        /// <param name="host_ptr">A pointer to the image data that may already be allocated by the application.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>The image object is written.</returns>
        [DllImport(Library, EntryPoint = "clCreateImage")]
        public static extern cl_mem clCreateImage(cl_context context, cl_mem_flags flags, ref cl_image_format image_format, ref cl_image_desc image_desc, IntPtr host_ptr, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates a pipe object.
        /// </summary>
        /// <param name="context">A valid OpenCL context in which the pipe object is to be created.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the memory object being created.</param>
        /// <param name="pipe_packet_size">The size in bytes of a pipe packet.</param>
        /// <param name="pipe_max_packets">The maximum capacity of the pipe in packets.</param>
        /// <param name="properties">Additional attributes for the pipe object.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid non-zero pipe object.</returns>
        [DllImport(Library, EntryPoint = "clCreatePipe")]
        public static extern cl_mem clCreatePipe(cl_context context, cl_mem_flags flags, uint pipe_packet_size, uint pipe_max_packets, IntPtr[] properties, out ErrorCode errcode_ret);

        /// <summary>
        /// Increments the memory object reference count.
        /// </summary>
        /// <param name="memobj">An allocated buffer or image object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clRetainMemObject")]
        public static extern ErrorCode clRetainMemObject(cl_mem memobj);

        /// <summary>
        /// Decrements the memory object reference count.
        /// </summary>
        /// <param name="memobj">An allocated buffer or image object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clReleaseMemObject")]
        public static extern ErrorCode clReleaseMemObject(cl_mem memobj);

        /// <summary>
        /// Get the list of image formats supported by an OpenCL implementation.
        /// </summary>
        /// <param name="context">The context on which the memory object will be created.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the memory object being created.</param>
        /// <param name="image_type">The image type.</param>
        /// <param name="num_entries">The number of entries that may be returned in image_formats.</param>
        /// <param name="image_format">A pointer to a buffer that describes various attributes of the image format.</param>
        /// <param name="num_image_formats">The number of supported image formats to which memory objects may be created in this context.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetSupportedImageFormats")]
        public static extern ErrorCode clGetSupportedImageFormats(cl_context context, cl_mem_flags flags, cl_mem_object_type image_type, uint num_entries, [MarshalAs(UnmanagedType.LPArray)] [Out] cl_image_format[] image_format, out uint num_image_formats);

        /// <summary>
        /// Get the list of image formats supported by an OpenCL implementation.
        /// </summary>
        /// <param name="context">The context on which the memory object will be created.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the memory object being created.</param>
        /// <param name="image_type">The image type.</param>
        /// <param name="num_entries">The number of entries that may be returned in image_formats.</param>
        /// <param name="image_format">A pointer to a buffer that describes various attributes of the image format.</param>
        /// <param name="num_image_formats">The number of supported image formats to which memory objects may be created in this context.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetSupportedImageFormats")]
        public static extern ErrorCode clGetSupportedImageFormats(cl_context context, cl_mem_flags flags, cl_mem_object_type image_type, uint num_entries, [MarshalAs(UnmanagedType.LPArray)] [Out] cl_image_format[] image_format, [Out] IntPtr num_image_formats);
        
        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="memobj">Specifies the memory object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetMemObjectInfo")]
        public static extern ErrorCode clGetMemObjectInfo(cl_mem memobj, cl_mem_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="memobj">Specifies the memory object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetMemObjectInfo")]
        public static extern ErrorCode clGetMemObjectInfo(cl_mem memobj, cl_mem_info param_name, size_t param_value_size, out cl_mem_object_type param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="memobj">Specifies the memory object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetMemObjectInfo")]
        public static extern ErrorCode clGetMemObjectInfo(cl_mem memobj, cl_mem_info param_name, size_t param_value_size, out cl_mem_flags param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="memobj">Specifies the memory object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetMemObjectInfo")]
        public static extern ErrorCode clGetMemObjectInfo(cl_mem memobj, cl_mem_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="memobj">Specifies the memory object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetMemObjectInfo")]
        public static extern ErrorCode clGetMemObjectInfo(cl_mem memobj, cl_mem_info param_name, size_t param_value_size, out IntPtr param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="memobj">Specifies the memory object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetMemObjectInfo")]
        public static extern ErrorCode clGetMemObjectInfo(cl_mem memobj, cl_mem_info param_name, size_t param_value_size, out cl_context param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="memobj">Specifies the memory object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetMemObjectInfo")]
        public static extern ErrorCode clGetMemObjectInfo(cl_mem memobj, cl_mem_info param_name, size_t param_value_size, out cl_mem param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="image">Specifies the image object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetImageInfo")]
        public static extern ErrorCode clGetImageInfo(cl_mem image, cl_image_info param_name, size_t param_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="image">Specifies the image object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetImageInfo")]
        public static extern ErrorCode clGetImageInfo(cl_mem image, cl_image_info param_name, size_t param_size, out cl_image_format param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="image">Specifies the image object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetImageInfo")]
        public static extern ErrorCode clGetImageInfo(cl_mem image, cl_image_info param_name, size_t param_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="pipe">Specifies the pipe object being queried.</param>
        /// <param name="param_name">What information is being queried.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetPipeInfo")]
        public static extern ErrorCode clGetPipeInfo(cl_mem pipe, cl_pipe_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Get information about the memory object.
        /// </summary>
        /// <param name="pipe">Specifies the pipe object being queried.</param>
        /// <param name="param_name">What information is being queried.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetPipeInfo")]
        public static extern ErrorCode clGetPipeInfo(cl_mem pipe, cl_pipe_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Registers a user callback function that will be called when the memory object is deleted and its resources freed.
        /// </summary>
        /// <param name="memobj">A valid OpenCL memory object.</param>
        /// <param name="pfn_notify">A function pointer to a notification routine.</param>
        /// <param name="user_data">A pointer to the user supplied data.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clSetMemObjectDestructorCallback")]
        public static extern ErrorCode clSetMemObjectDestructorCallback(cl_mem memobj, IntPtr pfn_notify, IntPtr user_data);

        /// <summary>
        /// Allocates a shared virtual memory (SVM) buffer that can be shared by the host and all devices in an OpenCL context.
        /// </summary>
        /// <param name="context">A valid OpenCL context used to allocate the SVM memory.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the SVM memory object being created.</param>
        /// <param name="size">The size in bytes to be allocated.</param>
        /// <param name="alignment">The minimum alignment in bytes that is required for the newly allocated buffer.</param>
        /// <returns>Returns a pointer.</returns>
        [DllImport(Library, EntryPoint = "clSVMAlloc")]
        public static extern IntPtr clSVMAlloc(cl_context context, cl_svm_mem_flags flags, size_t size, uint alignment);

        /// <summary>
        /// Used to free a shared virtual memory (SVM) buffer allocated using clSVMAlloc.
        /// </summary>
        /// <param name="context">A valid OpenCL context used to allocate the SVM memory.</param>
        /// <param name="svm_pointer">The SVM pointer to be freed, allocated by clSVMAlloc.</param>
        [DllImport(Library, EntryPoint = "clSVMFree")]
        public static extern void clSVMFree(cl_context context, IntPtr svm_pointer);

        #endregion

        #region Sampler APIs

        /// <summary>
        /// Creates an object that describes how to sample an image in the kernel.
        /// </summary>
        /// <param name="context">A valid OpenCL context used to create the sampler object.</param>
        /// <param name="normalized_coords">Determines if the image coordinates specified are normalized.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>a valid sampler object.</returns>
        [DllImport(Library, EntryPoint = "clCreateSamplerWithProperties")]
        public static extern cl_sampler clCreateSamplerWithProperties(cl_context context, cl_sampler_properties[] normalized_coords, out ErrorCode errcode_ret);

        /// <summary>
        /// Increments the sampler reference count.
        /// </summary>
        /// <param name="sampler">A valid OpenCL sampler object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clRetainSampler")]
        public static extern ErrorCode clRetainSampler(cl_sampler sampler);

        /// <summary>
        /// Decrements the sampler reference count.
        /// </summary>
        /// <param name="sampler">A valid OpenCL sampler object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clReleaseSampler")]
        public static extern ErrorCode clReleaseSampler(cl_sampler sampler);

        /// <summary>
        /// Returns information about the sampler object.
        /// </summary>
        /// <param name="sampler">Specifies the sampler object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of the memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value..</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetSamplerInfo")]
        public static extern ErrorCode clGetSamplerInfo(cl_sampler sampler, cl_sampler_info param_name, size_t param_value_size, [Out] out IntPtr param_value, out size_t param_value_size_ret);

        #endregion

        #region Event Object APIs

        /// <summary>
        /// Waits on the host thread for commands identified by event objects in event_list to complete.
        /// </summary>
        /// <param name="num_events">The number of events in the list.</param>
        /// <param name="event_list">A list of events to wait on.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clWaitForEvents")]
        public static extern ErrorCode clWaitForEvents(uint num_events, cl_event[] event_list);

        /// <summary>
        /// Returns information about the event object.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventInfo")]
        public static extern ErrorCode clGetEventInfo(cl_event event_p, cl_event_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns information about the event object.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventInfo")]
        public static extern ErrorCode clGetEventInfo(cl_event event_p, cl_event_info param_name, size_t param_value_size, out cl_command_queue param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the event object.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventInfo")]
        public static extern ErrorCode clGetEventInfo(cl_event event_p, cl_event_info param_name, size_t param_value_size, out cl_command_type param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the event object.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventInfo")]
        public static extern ErrorCode clGetEventInfo(cl_event event_p, cl_event_info param_name, size_t param_value_size, out int param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the event object.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventInfo")]
        public static extern ErrorCode clGetEventInfo(cl_event event_p, cl_event_info param_name, size_t param_value_size, out uint param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Returns information about the event object.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the information to query.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed by param_value.</param>
        /// <param name="param_value">A pointer to memory where the appropriate result being queried is returned.</param>
        /// <param name="param_value_size_ret">The actual size in bytes of the data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventInfo")]
        public static extern ErrorCode clGetEventInfo(cl_event event_p, cl_event_info param_name, size_t param_value_size, out cl_context param_value, [Out] IntPtr param_value_size_ret);

        /// <summary>
        /// Creates a user event object.
        /// </summary>
        /// <param name="context">A valid OpenCL context used to create the user event object.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid non-zero user event object.</returns>
        [DllImport(Library, EntryPoint = "clCreateUserEvent")]
        public static extern cl_event clCreateUserEvent(cl_context context, out ErrorCode errcode_ret);

        /// <summary>
        /// Increments the event reference count.
        /// </summary>
        /// <param name="event_p">An event object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clRetainEvent")]
        public static extern ErrorCode clRetainEvent(cl_event event_p);

        /// <summary>
        /// Decrements the event reference count.
        /// </summary>
        /// <param name="event_p">An event object.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clReleaseEvent")]
        public static extern ErrorCode clReleaseEvent(cl_event event_p);

        /// <summary>
        /// Sets the execution status of a user event object.
        /// </summary>
        /// <param name="event_p">An event object.</param>
        /// <param name="execution_status">Specify the execution status</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clSetUserEventStatus")]
        public static extern ErrorCode clSetUserEventStatus(cl_event event_p, int execution_status);

        /// <summary>
        /// Registers a user callback function for a specific command execution status.
        /// </summary>
        /// <param name="event_p">An event object.</param>
        /// <param name="command_exec_callback_type">A pointer to a user callback function that can be registered.</param>
        /// <param name="callback">The user callback function that can be registered.</param>
        /// <param name="user_data">The arguments for the callback function.</param>
        [DllImport(Library, EntryPoint = "clSetEventCallback")]
        public static extern ErrorCode clSetEventCallback(cl_event event_p, cl_command_execution_status command_exec_callback_type, pfn_event_notify callback, IntPtr user_data);

        /// <summary>
        /// Returns profiling information for the command associated with event object event if profiling is enabled.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the profiling value being queried.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed to by param_value.</param>
        /// <param name="param_value">A pointer to memory where the result for the specified param_name.</param>
        /// <param name="param_value_size_ret">Actual size in bytes of data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventProfilingInfo")]
        public static extern ErrorCode clGetEventProfilingInfo(cl_event event_p, cl_profiling_info param_name, size_t param_value_size, [Out] IntPtr param_value, out size_t param_value_size_ret);

        /// <summary>
        /// Returns profiling information for the command associated with event object event if profiling is enabled.
        /// </summary>
        /// <param name="event_p">Specifies the event object being queried.</param>
        /// <param name="param_name">Specifies the profiling value being queried.</param>
        /// <param name="param_value_size">Specifies the size in bytes of memory pointed to by param_value.</param>
        /// <param name="param_value">A pointer to memory where the result for the specified param_name.</param>
        /// <param name="param_value_size_ret">Actual size in bytes of data being queried by param_value.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clGetEventProfilingInfo")]
        public static extern ErrorCode clGetEventProfilingInfo(cl_event event_p, cl_profiling_info param_name, size_t param_value_size, out ulong param_value, [Out] IntPtr param_value_size_ret);

        #endregion

        #region Obsolete APIs

        /// <summary>
        /// Creates a 2D image object.
        /// </summary>
        /// <param name="context">A valid OpenCL context in which the 2D image object is to be created.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the image memory object being created.</param>
        /// <param name="image_format">The image format descriptor specifying the layout and format of the image data.</param>
        /// <param name="image_width">The width of the image in pixels.</param>
        /// <param name="image_height">The height of the image in pixels.</param>
        /// <param name="image_row_pitch">The scan-line pitch in bytes.</param>
        /// <param name="host_ptr">A pointer to the image data that may already be allocated by the application.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid 2D image object and the errcode_ret is set to CL_SUCCESS.</returns>
        [DllImport(Library, EntryPoint = "clCreateImage2D")]
        public static extern cl_mem clCreateImage2D(cl_context context, cl_mem_flags flags, ref cl_image_format image_format, size_t image_width, size_t image_height, size_t image_row_pitch, IntPtr host_ptr, out ErrorCode errcode_ret);

        /// <summary>
        /// Creates a 3D image object.
        /// </summary>
        /// <param name="context">A valid OpenCL context in which the 3D image object is to be created.</param>
        /// <param name="flags">A bit-field that is used to specify allocation and usage information about the memory object being created.</param>
        /// <param name="image_format">The image format descriptor specifying the layout and format of the image data.</param>
        /// <param name="image_width">The width of the image in pixels.</param>
        /// <param name="image_height">The height of the image in pixels.</param>
        /// <param name="image_depth">The depth of the image in pixels.</param>
        /// <param name="image_row_pitch">The scan-line pitch in bytes.</param>
        /// <param name="image_slice_pitch">The size in bytes of each 2D slice in the 3D image.</param>
        /// <param name="host_ptr">A pointer to the image data that may already be allocated by the application.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid 3D image object and the errcode_ret is set to CL_SUCCESS.</returns>
        [DllImport(Library, EntryPoint = "clCreateImage3D")]
        public static extern cl_mem clCreateImage3D(cl_context context, cl_mem_flags flags, ref cl_image_format image_format, size_t image_width, size_t image_height, size_t image_depth, size_t image_row_pitch, size_t image_slice_pitch, IntPtr host_ptr, out ErrorCode errcode_ret);

        /// <summary>
        /// Enqueues a marker command to command_queue.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="event_pointer">Returns an event object that identifies this clEnqueueMarker command.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueMarker")]
        public static extern ErrorCode clEnqueueMarker(cl_command_queue command_queue, out IntPtr event_pointer);

        /// <summary>
        /// Enqueues a wait for a specific event or a list of events to complete before any future commands queued in the command-queue are executed.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="num_events">The events to wait on.</param>
        /// <param name="event_list">Specify events that need to complete before this particular command can be executed.</param>
        [DllImport(Library, EntryPoint = "clEnqueueWaitForEvents")]
        public static extern ErrorCode clEnqueueWaitForEvents(cl_command_queue command_queue, uint num_events, cl_event[] event_list);

        /// <summary>
        /// Enqueues a barrier command which waits for a list of events to complete before any future commands queued in the command-queue are executed.
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueBarrier")]
        public static extern ErrorCode clEnqueueBarrier(cl_command_queue command_queue);

        /// <summary>
        /// Allows the implementation to release the resources allocated by the OpenCL compiler.
        /// </summary>
        /// <returns>A CL_SUCCESS if the function is executed successfully.</returns>
        [DllImport(Library, EntryPoint = "clUnloadCompiler")]
        public static extern ErrorCode clUnloadCompiler();
        #endregion

        #region Extension Function Access
        /// <summary>
        /// Return the extension function address for the given function name.
        /// </summary>
        /// <param name="func_name">The function address to query.</param>
        /// <returns> The address of the extension function named by func_name for a given platform. Returns NULL if the function is not supported.</returns>
        [DllImport(Library, EntryPoint = "clGetExtensionFunctionAddress")]
        public static extern IntPtr clGetExtensionFunctionAddress([MarshalAs(UnmanagedType.LPStr)] string func_name);

        #endregion

        #region Command Queue APIs
        /// <summary>
        /// Creates a command-queue.
        /// </summary>
        /// <param name="context">A valid OpenCL context to use for the command-queue.</param>
        /// <param name="device">A device associated with context.</param>
        /// <param name="properties">Specifies a list of properties for the command-queue.</param>
        /// <param name="errorcode_ret">Returns an appropriate error code.</param>
        /// <returns>A valid non-zero command queue.</returns>
        [DllImport(Library, EntryPoint = "clCreateCommandQueue")]
        public static extern cl_command_queue clCreateCommandQueue(cl_context context, cl_device_id device, cl_command_queue_properties properties, out ErrorCode errorcode_ret);
        #endregion

        #region Sampler APIs

        /// <summary>
        /// Creates a sampler object.
        /// </summary>
        /// <param name="context">A valid OpenCL context used to create the sampler object.</param>
        /// <param name="normalized_coords">Determines if the image coordinates specified are normalized.</param>
        /// <param name="addressing_mode">Specifies how out-of-range image coordinates are handled when reading from an image.</param>
        /// <param name="filter_mode">Specifies the type of filter that must be applied when reading an image.</param>
        /// <param name="errcode_ret">Returns an appropriate error code.</param>
        /// <returns>a valid sampler object.</returns>
        [DllImport(Library, EntryPoint = "clCreateSampler")]
        public static extern cl_sampler clCreateSampler(cl_context context, uint normalized_coords, cl_addressing_mode addressing_mode, cl_filter_mode filter_mode, out ErrorCode errcode_ret);
        #endregion

        #region Deprecated APIs
        /// <summary>
        /// Enqueues a command to execute a kernel on a device.  
        /// </summary>
        /// <param name="command_queue">A valid command-queue.</param>
        /// <param name="kernel">A valid kernel object.</param>
        /// <param name="num_events_in_wait_list">The number of events in the list.</param>
        /// <param name="event_wait_list">A list of event objects.</param>
        /// <param name="event_pointer">The event object that identifies this particular read command.</param>
        /// <returns>A return code.</returns>
        [DllImport(Library, EntryPoint = "clEnqueueTask")]
        public static extern ErrorCode clEnqueueTask(cl_command_queue command_queue, cl_kernel kernel, uint num_events_in_wait_list, cl_event[] event_wait_list, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)][Out] cl_event[] event_pointer);


        #endregion
    }
}
