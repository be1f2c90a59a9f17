/*
 * Static access to device facts. Initialise picks and fills the implementation for the running
 * platform, and the properties read from it. Reading a property before Initialise throws a
 * NullReferenceException.
 */
using UnityEngine;

public static class DeviceCapabilities
{
	private static IDeviceCapabilities _deviceCapabilities;

    public static bool IsHighEndDevice
    {
		get
		{
			return _deviceCapabilities.IsHighEndDevice;
		}
	}

    public static int MajorOS
    {
		get
        {
			return _deviceCapabilities.MajorOS;
		}
	}

    public static int MinorOS
    {
		get
        {
			return _deviceCapabilities.MinorOS;
		}
	}

    public static string DeviceModel
    {
		get
        {
			return _deviceCapabilities.DeviceModel;
		}
	}

    public static void Initialise()
    {
		_deviceCapabilities = createDeviceCapabilities();
		_deviceCapabilities.initialise();
	}

    private static IDeviceCapabilities createDeviceCapabilities()
    {
		// The editor and every platform other than iOS and Android get the dummy implementation.
		switch(Application.platform)
        {
			case RuntimePlatform.IPhonePlayer:
				return new iOSDeviceCapabilties();

			case RuntimePlatform.Android:
				return new AndroidDeviceCapabilities();

			default:
				return new DummyDeviceCapabilities();
		}
	}
}
