/*
 * Tracks asynchronous OpenCL work done on volume data. Each job stores the volume, a callback and
 * any device memory the job owns. Its completion event is set after construction through
 * SetTerminationEvent. IsComplete polls that event, Terminate runs the stored callback, and
 * Cleanup releases the owned memory objects and then the event through the base class.
 * SetTerminationEvent must come before IsComplete, because that method queries the event.
 */
using System;
using OpenCL;
using Diva.Volume;
using Diva.Events;

namespace Diva.Compute {
    public abstract class ComputeJob
    {
        protected VolumeData _volume_data;
        /// <summary>
        /// A default cl_event has a zero pointer, and Cleanup relies on this to skip the release
        /// when no event was set.
        /// </summary>
        protected cl_event _job_status;

        public abstract bool IsComplete();
        public abstract void Terminate();

        /// <summary>
        /// The job takes ownership of evt, because Cleanup releases it, so the caller must not
        /// release it as well.
        /// </summary>
        public void SetTerminationEvent(cl_event evt)
        {
            _job_status = evt;
        }

        public virtual void Cleanup()
        {
            if (_job_status.event_pointer != IntPtr.Zero)
            {
                Wrapper.clReleaseEvent(_job_status);
            }
        }
    }

    public class HistogramComputeJob : ComputeJob
    {
        AsyncComputeJobEventCallback _callback;
        /// <summary>
        /// This buffer belongs to the job and is released in Cleanup, so any read of it must happen
        /// before Cleanup runs.
        /// </summary>
        cl_mem                       _output_buffer;

        public HistogramComputeJob(VolumeData volume_data, AsyncComputeJobEventCallback callback, cl_mem output_buffer)
        {
            _volume_data = volume_data;
            _callback = callback;
            _output_buffer = output_buffer;
        }

        public override bool IsComplete()
        {
            int output;
            // Status 0 is CL_COMPLETE. Error codes are negative, so a failed command is also
            // reported complete.
            Wrapper.clGetEventInfo(_job_status, cl_event_info.CL_EVENT_COMMAND_EXECUTION_STATUS, (size_t)sizeof(int), out output, IntPtr.Zero);
            return output <= 0;
        }

        public override void Terminate()
        {
            _callback(_volume_data);
        }

        public override void Cleanup()
        {
            Wrapper.clReleaseMemObject(_output_buffer);
            base.Cleanup();
        }
    }

    public class FeatureComputeJob : ComputeJob
    {
        /// <summary>
        /// This handler is not called by the job itself, and Terminate only forwards it to the
        /// callback together with the feature.
        /// </summary>
        VolumeDataEventHandler           _host_callback;
        AsyncComputeFeatureJobEventCallback _callback;
        FeatureType                         _feature;

        public FeatureComputeJob(VolumeData volume_data, FeatureType feature, AsyncComputeFeatureJobEventCallback callback, VolumeDataEventHandler host_callback)
        {
            _volume_data = volume_data;
            _feature = feature;
            _callback = callback;
            _host_callback = host_callback;
        }

        public override bool IsComplete()
        {
            int output;
            Wrapper.clGetEventInfo(_job_status, cl_event_info.CL_EVENT_COMMAND_EXECUTION_STATUS, (size_t)sizeof(int), out output, IntPtr.Zero);
            return output <= 0;
        }

        public override void Terminate()
        {
            _callback(_volume_data, _feature, _host_callback);
        }

        /// <summary>
        /// This job owns no device memory, so only the event is released.
        /// </summary>
        public override void Cleanup()
        {
           base.Cleanup();
        }
    }

    public class HistogramStretchJob : ComputeJob
    {
        AsyncComputeJobEventCallback _callback;
        /// <summary>
        /// All three memory objects belong to the job and are released in Cleanup in turn, before
        /// the base class releases the event.
        /// </summary>
        cl_mem _multiply_factor;
        cl_mem _minimum_value;
        cl_mem _histogram;

        public HistogramStretchJob(VolumeData v, AsyncComputeJobEventCallback callback, cl_mem histogram, cl_mem multiply_factor, cl_mem minimum_value)
        {
            _volume_data = v;
            _callback = callback;
            _multiply_factor = multiply_factor;
            _minimum_value = minimum_value;
            _histogram = histogram;
        }

        public override bool IsComplete()
        {
            int output;
            Wrapper.clGetEventInfo(_job_status, cl_event_info.CL_EVENT_COMMAND_EXECUTION_STATUS, (size_t)sizeof(int), out output, IntPtr.Zero);
            return output <= 0;
        }

        public override void Terminate()
        {
            _callback(_volume_data);
        }

        public override void Cleanup()
        {
            Wrapper.clReleaseMemObject(_minimum_value);
            Wrapper.clReleaseMemObject(_multiply_factor);
            Wrapper.clReleaseMemObject(_histogram);

            base.Cleanup();
        }
    }

    public class ProjectionComputeJob : ComputeJob
    {
        AsyncComputeJobEventCallback _callback;
        cl_sampler _sampler;
        cl_mem _output_buffer;

        public ProjectionComputeJob(VolumeData v, AsyncComputeJobEventCallback callback, cl_sampler sampler, cl_mem output_buffer)
        {
            _volume_data = v;
            _sampler = sampler;
            _callback = callback;
            _output_buffer = output_buffer;
        }

        public override bool IsComplete()
        {
           int output;
           Wrapper.clGetEventInfo(_job_status, cl_event_info.CL_EVENT_COMMAND_EXECUTION_STATUS, (size_t)sizeof(int), out output, IntPtr.Zero);
           return output <= 0;
        }

        public override void Terminate()
        {
            _callback(_volume_data);
        }

        /// <summary>
        /// Only the output buffer and the event are released here, while the sampler stays as it
        /// was.
        /// </summary>
        public override void Cleanup()
        {
            Wrapper.clReleaseMemObject(_output_buffer);
            base.Cleanup();
        }
    }
}
