using UnityEngine;
using Valve.VR;

/// <summary>
/// Logs device, graphics, operating system and memory details once at startup.
/// </summary>
public class DetectHardwareTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Check information about device
        Debug.Log (SystemInfo.deviceName);
        Debug.Log (SystemInfo.deviceModel);
        // The device's unique identifier is written to the log as well.
        Debug.Log (SystemInfo.deviceUniqueIdentifier);

        // Check information about graphics device
        Debug.Log (SystemInfo.graphicsDeviceName);
        Debug.Log (SystemInfo.graphicsDeviceType);
        Debug.Log (SystemInfo.graphicsDeviceVendor);
        Debug.Log (SystemInfo.graphicsDeviceVendorID);
        Debug.Log (SystemInfo.graphicsDeviceVersion);
        Debug.Log (SystemInfo.graphicsMemorySize);
        Debug.Log (SystemInfo.graphicsShaderLevel);
        Debug.Log (SystemInfo.maxTextureSize);

        // Check information about operating system and memory
        Debug.Log (SystemInfo.operatingSystem);
        Debug.Log (SystemInfo.processorCount);
        Debug.Log (SystemInfo.processorType);
        Debug.Log (SystemInfo.systemMemorySize);
	}
}
