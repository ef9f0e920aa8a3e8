/*
 * Runs a Sobel OpenCL kernel on live webcam frames and shows input and result on two RawImages.
 * Start starts the webcam and shows its feed. Update waits for the first frame, then calls SetupCL
 * once to create the GPU context, queue, compiled kernel, input image and output buffer, all sized
 * to the webcam. Each later frame, ProcessImage uploads the pixels, runs the kernel once per
 * pixel, reads back one float per pixel and writes it as grey into a texture. CleanUp releases the
 * OpenCL objects and deactivates the GameObject, on quit or when later setup steps fail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using OpenCL;

public class OpenCLSobel : MonoBehaviour
{
    public GameObject OriginalGameObject;

    public GameObject ResultGameObject;

    private WebCamTexture _WebcamTexture;

    /// <summary>
    /// Set before SetupCL runs, so setup is attempted only once even when it fails.
    /// </summary>
    private bool setup_done;

    private cl_context context;

    private cl_command_queue queue;

    private cl_program program;

    private cl_kernel kernel;

    private Color32[] pixels;

    private GCHandle input_pixels_handle;

    private IntPtr input_pixels_pointer;

    private cl_mem input_image;

    /// <summary>
    /// One float per pixel from the kernel; pinned through output_pixels_handle from setup until
    /// CleanUp, because its address backs both the buffer's initial copy and every read-back.
    /// </summary>
    private float[] output_pixels;

    /// <summary>
    /// Allocated once in SetupCL and refilled in place each frame.
    /// </summary>
    private Color32[] output_pixels_formatted;

    private GCHandle output_pixels_handle;

    private IntPtr output_pixels_pointer;

    private cl_mem output_image;

    private Texture2D output_pixels_texture;

    // Start is called before the first frame update
    void Start()
    {

        _WebcamTexture = new WebCamTexture();
        // Play comes before SetupCL, which sizes every image and buffer from the webcam's width
        // and height. SetupCL runs in Update once the first frame has arrived.
        _WebcamTexture.Play();

        OriginalGameObject.GetComponent<RawImage>().texture = _WebcamTexture;
    }

    // Update is called once per frame
    void Update()
    {
        if (!setup_done) {
            if (!_WebcamTexture.didUpdateThisFrame) {
                return;
            }
            setup_done = true;
            SetupCL();
            // CleanUp deactivates this object when a setup step after the kernel fails, so
            // ProcessImage is skipped in that case.
            if (!this.gameObject.activeSelf) {
                return;
            }
        }
        ProcessImage();
    }

    void OnApplicationQuit() { 
        CleanUp();
    }

    void SetupCL() {
        ErrorCode error;

        // Create the platform object

        cl_platform_id[] id0 = new cl_platform_id[1];

        // Only the first platform and, below, its first GPU device are used.
        error = Wrapper.clGetPlatformIDs(1, id0, IntPtr.Zero);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not get platform ids");
            return;
        }

        // Create the device object

        cl_device_id[] id1 = new cl_device_id[1];

        uint num_device = 1;

        error = Wrapper.clGetDeviceIDs(id0[0], cl_device_type.CL_DEVICE_TYPE_GPU, num_device, id1, IntPtr.Zero);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not get device IDs.");
            return;
        }

        size_t version_size = (size_t)0;

        // Version information (For learning only)

        error = Wrapper.clGetDeviceInfo(id1[0], cl_device_info.CL_DEVICE_VERSION, (size_t)0, (StringBuilder)null, out version_size);

        // Two-call pattern: the first query passed no buffer and returned only the size, which now
        // sizes the builder for the second query.
        StringBuilder builder = new StringBuilder((int)version_size);

        error = Wrapper.clGetDeviceInfo(id1[0], cl_device_info.CL_DEVICE_VERSION, version_size, builder, IntPtr.Zero);

        Debug.Log("OpenCL Version: " + builder.ToString());

        // Create the context

        cl_context_properties[] properties = new cl_context_properties[3];
        // The context properties are key/value pairs: the platform key, followed by the platform
        // handle cast to the property type.
        properties[0] = cl_context_properties.CL_CONTEXT_PLATFORM;
        properties[1] = (cl_context_properties)(ulong)(long)id0[0].platform_id;
        properties[2] = 0; // Terminates the list

        context = Wrapper.clCreateContext(properties, 1, id1, IntPtr.Zero, IntPtr.Zero, out error);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not create context");
            Debug.LogError(error);
            return;
        } else {
            Debug.Log("GPU Context succesfully created!");
        }

        // Create the command queue

        cl_command_queue_properties[] properties2 = new cl_command_queue_properties[1];
        properties2[0] = 0; // Terminates the list

        // Only the terminator is passed, so the queue gets default properties, which are in order;
        // ProcessImage relies on the kernel finishing before the read.
        queue = Wrapper.clCreateCommandQueueWithProperties(context, id1[0], properties2, out error);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not create command queue.");
            Debug.LogError(error);
            // Each failure branch releases what was created before it, newest first.
            Wrapper.clReleaseContext(context);
            return;
        }

        // Load and build the program into the kernel

        StreamReader file = new StreamReader(Application.dataPath + "/Tests/Sobel.cl.txt", true);
        // The kernel source is read as text from Tests/Sobel.cl.txt under Application.dataPath,
        // and sizes[0] passes its character count.
        string text = file.ReadToEnd();
        file.Close();
        string[] texts = new string[1];
        texts[0] = text;

        size_t[] sizes = new size_t[1];
        sizes[0] = (size_t)text.Length;

        program = Wrapper.clCreateProgramWithSource(context, 1, texts, sizes, out error);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not create program from source.");
            Debug.LogError(error);
            Wrapper.clReleaseCommandQueue(queue);
            Wrapper.clReleaseContext(context);
            return;
        }

        // Zero devices and a null list build for every device in the context, here the single GPU.
        error = Wrapper.clBuildProgram(program, 0, null, null, IntPtr.Zero, IntPtr.Zero);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not build program.");
            Debug.LogError(error);

            // Get the build log

            size_t build_log_size;

            error = Wrapper.clGetProgramBuildInfo(program, id1[0], cl_program_build_info.CL_PROGRAM_BUILD_LOG, (size_t)0, IntPtr.Zero, out build_log_size);

            // Same two-call pattern as the version query; the builder gets one extra character of
            // capacity, and that capacity is passed as the size in the second call.
            StringBuilder build_log = new StringBuilder((int)build_log_size + 1);

            error = Wrapper.clGetProgramBuildInfo(program, id1[0], cl_program_build_info.CL_PROGRAM_BUILD_LOG, (size_t)build_log.Capacity, build_log, IntPtr.Zero);

            Debug.LogError(build_log.ToString());

            Wrapper.clReleaseProgram(program);
            Wrapper.clReleaseCommandQueue(queue);
            Wrapper.clReleaseContext(context);
            return;
        }

        // Create the kernel object

        kernel = Wrapper.clCreateKernel(program, "Sobel", out error);

        // The name passed to clCreateKernel must match the kernel function in the source file, or
        // this branch is taken.
        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not create the Sobel kernel.");
            Debug.LogError(error);
            Wrapper.clReleaseProgram(program);
            Wrapper.clReleaseCommandQueue(queue);
            Wrapper.clReleaseContext(context);
            return;
        }

        // At this point, the kernel is ready to run the program

        // Next step is making the memory objects.

        // Input image

        cl_image_format format = new cl_image_format();

        // RGBA with 8-bit channels gives 4 bytes per pixel, matching the size of a Color32 and the
        // row pitch used in ProcessImage.
        format.image_channel_order = cl_channel_order.CL_RGBA;
        format.image_channel_data_type = cl_channel_type.CL_SIGNED_INT8;

        // No host pointer and a row pitch of 0 here; ProcessImage writes the pixels each frame.
        input_image = Wrapper.clCreateImage2D(context, cl_mem_flags.CL_MEM_READ_ONLY, ref format,
            (size_t)_WebcamTexture.width, (size_t)_WebcamTexture.height, (size_t)0, IntPtr.Zero, out error);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not create input image.");
            Debug.LogError(error);
            CleanUp();
            return;
        }

        // Output image

        output_pixels = new float[_WebcamTexture.width * _WebcamTexture.height];
        // The pin stays in place so output_pixels_pointer remains valid for every later read-back;
        // CleanUp frees it.
        output_pixels_handle = GCHandle.Alloc(output_pixels, GCHandleType.Pinned);
        output_pixels_pointer = output_pixels_handle.AddrOfPinnedObject();

        // CL_MEM_COPY_HOST_PTR fills the buffer from the zeroed array at creation; at 4 bytes per
        // float, 640x480 pixels take 1,228,800 bytes.
        output_image = Wrapper.clCreateBuffer(context, cl_mem_flags.CL_MEM_COPY_HOST_PTR | cl_mem_flags.CL_MEM_WRITE_ONLY,
            (size_t)(output_pixels.Length * sizeof(float)), output_pixels_pointer, out error);

        output_pixels_formatted = new Color32[_WebcamTexture.width * _WebcamTexture.height];

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not create output buffer.");
            Debug.LogError(error);
            CleanUp();
            return;
        }

        output_pixels_texture = new Texture2D(_WebcamTexture.width, _WebcamTexture.height);
        ResultGameObject.GetComponent<RawImage>().texture = output_pixels_texture;
    }

    /// <summary>
    /// Must only run after SetupCL succeeded, since it uses the queue, kernel, image, buffer and
    /// texture made there.
    /// </summary>
    private unsafe void ProcessImage() {
        // Write to input image buffer

        pixels = _WebcamTexture.GetPixels32();

        // Pinned only for the write: the write below is blocking, so the handle is freed as soon
        // as it returns.
        input_pixels_handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);

        input_pixels_pointer = input_pixels_handle.AddrOfPinnedObject();

        // Origin (0,0,0) and region (width, height, 1) cover the whole frame; the row pitch is
        // width times 4 bytes, e.g. 2560 for a 640-pixel row.
        ErrorCode error = Wrapper.clEnqueueWriteImage(queue, input_image, 1,
            new size_t[] { (size_t)0, (size_t)0, (size_t)0 }, new size_t[] { (size_t)_WebcamTexture.width, (size_t)_WebcamTexture.height, (size_t)1 },
            (size_t)(_WebcamTexture.width * sizeof(Int32)), (size_t)0, input_pixels_pointer, 0, null, null);

        input_pixels_handle.Free();
        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not write to input image buffer!");
            Debug.LogError(error);
            return;
        }

        // Set the kernel arguments

        GCHandle input_image_handle = GCHandle.Alloc(input_image, GCHandleType.Pinned);

        IntPtr input_image_pointer = input_image_handle.AddrOfPinnedObject();

        GCHandle output_image_handle = GCHandle.Alloc(output_image, GCHandleType.Pinned);

        IntPtr output_image_pointer = output_image_handle.AddrOfPinnedObject();

        // Argument 0 is the input image and argument 1 the output buffer, so the kernel's
        // parameters must be in that order; clSetKernelArg reads each handle value through its
        // pinned pointer.
        error = Wrapper.clSetKernelArg(kernel, 0, (size_t)Marshal.SizeOf(input_image), input_image_pointer);

        // ORing the two codes keeps error nonzero when either call fails, since CL_SUCCESS is 0.
        error |= Wrapper.clSetKernelArg(kernel, 1, (size_t)Marshal.SizeOf(output_image), output_image_pointer);

        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not set kernel arguments!");
            Debug.LogError(error);
            return;
        }

        // Queue a kernel to run

        error = Wrapper.clEnqueueNDRangeKernel(queue, kernel, 2, null, new size_t[] { (size_t)_WebcamTexture.width, (size_t)_WebcamTexture.height },
            new size_t[] { (size_t)1,(size_t)1}, 0, null, null);

        // The kernel was enqueued over a 2D range of width by height with a 1x1 work-group, one
        // work-item per pixel.
        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not enqueue kernel!");
            Debug.LogError(error);
            return;
        }

        // Read from output image

        error = Wrapper.clEnqueueReadBuffer(queue, output_image, 1, (size_t)0, (size_t)(_WebcamTexture.width * _WebcamTexture.height * sizeof(float)),
            output_pixels_pointer, 0, null, null);

        // The read is blocking and the in-order queue runs it after the kernel, so output_pixels
        // holds this frame's result once it returns.
        if (error != ErrorCode.CL_SUCCESS) {
            Debug.LogError("Could not read ouput buffer!");
            Debug.LogError(error);
            return;
        }

        input_image_handle.Free();

        output_image_handle.Free();

        // Each float is scaled to a byte and truncated: 0.5 gives 127 and 1.0 gives 255.
        for (int i = 0; i < _WebcamTexture.height * _WebcamTexture.width; i++) {

            byte grey_value = (byte)(255 * output_pixels[i]);

            output_pixels_formatted[i] = new Color32(grey_value, grey_value, grey_value, 255);
        }

        output_pixels_texture.SetPixels32(output_pixels_formatted);
        output_pixels_texture.Apply();
    }

    /// <summary>
    /// Deactivates the object first so Update stops calling ProcessImage. It then releases each
    /// OpenCL object whose handle is nonzero and frees each pinned handle still allocated,
    /// finishing with the context.
    /// </summary>
    private unsafe void CleanUp() {
        this.gameObject.SetActive(false);

        Debug.Log("Cleaning up OpenCL resources.");

        if (input_image.mem != IntPtr.Zero) {
            Wrapper.clReleaseMemObject(input_image);
        }
        if (input_pixels_handle.IsAllocated) {
            input_pixels_handle.Free();
        }
        if (output_image.mem != IntPtr.Zero) {
            Wrapper.clReleaseMemObject(output_image);
        }
        if (output_pixels_handle.IsAllocated) {
            output_pixels_handle.Free();
        }
        if (kernel.kernel != IntPtr.Zero) {
            Wrapper.clReleaseKernel(kernel);
        }
        if (program.program != IntPtr.Zero) {
            Wrapper.clReleaseProgram(program);
        }
        if (queue.queue != IntPtr.Zero) {
            Wrapper.clReleaseCommandQueue(queue);
        }
        if (context.context != IntPtr.Zero) {
            Wrapper.clReleaseContext(context);
        }

    }
}
