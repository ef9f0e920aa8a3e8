// Stands in for UnityEngine.XR: the loaded device is recorded (no headset); a load takes effect at the frame's end.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        static string _pending;

        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; private set; } = "";

        public static void LoadDeviceByName(string deviceName) => _pending = deviceName;

        internal static void EndFrame()
        {
            if (_pending == null) return;
            loadedDeviceName = _pending == "None" ? "" : _pending;
            enabled = loadedDeviceName != "";
            _pending = null;
        }

        internal static void Reset()
        {
            _pending = null;
            loadedDeviceName = "";
            enabled = false;
        }
    }

    public static class XRDevice
    {
        // The console's hands and head stand for an HTC Vive's.
        public static string model => XRSettings.loadedDeviceName == "OpenVR" ? "Vive MV" : "";
    }
}
