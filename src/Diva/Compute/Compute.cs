using Diva.Events;
using Diva.Volume;

namespace Diva.Compute
{
    /// <summary>
    /// Run by a finished compute job with the volume it worked on.
    /// </summary>
    public delegate void AsyncComputeJobEventCallback(VolumeData volume_data);

    /// <summary>
    /// Run by a finished feature job; the feature and the host's handler route the result.
    /// </summary>
    public delegate void AsyncComputeFeatureJobEventCallback(VolumeData volume_data, FeatureType feature, VolumeDataEventHandler host_callback);
}
