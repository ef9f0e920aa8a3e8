using UnityEngine;
using UnityEngine.Events;

namespace Diva.Events
{
    /// <summary>
    /// The answer to one of the yes/no questions below, filled in by the listener.
    /// </summary>
    public class GetBool
    {
        public bool value;
    }

    /// <summary>
    /// Events between the desktop interface and the scene that no object owns. The Is* events are
    /// questions: a listener answers by setting the GetBool's value.
    /// </summary>
    public static class DesktopInterfaceEvents
    {
        public static UnityEvent<GetBool> IsVRActive = new UnityEvent<GetBool>();
        public static UnityEvent<GetBool> IsFileOpen = new UnityEvent<GetBool>();
        public static UnityEvent<GetBool> IsSingleChannel = new UnityEvent<GetBool>();
        public static UnityEvent<Volume.Volume> SelectVolumeEvent = new UnityEvent<Volume.Volume>();
        public static UnityEvent SetMenusEvent = new UnityEvent();
        public static UnityEvent ResetVolumeEvent = new UnityEvent();
        public static UnityEvent LaunchSummaryEvent = new UnityEvent();
        public static UnityEvent<Texture2D> SetScreenCapturePreview = new UnityEvent<Texture2D>();
        /// <summary>
        /// Called directly by the scene, so it starts with an empty handler.
        /// </summary>
        public static BoolEventHandler ToggleVRIndicatorEvent = delegate { };
    }

    /// <summary>
    /// Selection of a volume from the scene, for the interface of volumes of type T.
    /// </summary>
    public static class InterfaceEvents<T>
    {
        public static GenericEventHandler<T> SelectVolumeUIEvent = delegate { };
    }

    public static class VolumeEvents
    {
        public static UnityEvent<bool> ShiftCameraPosition = new UnityEvent<bool>();
    }
}
