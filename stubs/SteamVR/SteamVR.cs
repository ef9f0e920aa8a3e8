// Stands in for SteamVR's SteamVR class and input sources: there is no headset or runtime here.
namespace Valve.VR
{
    public enum SteamVR_Input_Sources
    {
        Any = 0,
        LeftHand = 1,
        RightHand = 2,
    }

    public static class SteamVR
    {
        public static bool enabled { get; set; }

        // There is no runtime connection to release.
        public static void SafeDispose()
        {
        }
    }
}
