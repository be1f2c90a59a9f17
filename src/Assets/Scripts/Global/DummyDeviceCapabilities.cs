/*
 * Sets only the model, to "Dummy"; the other values stay false or 0, not -1.
 */
using UnityEngine;

public class DummyDeviceCapabilities : IDeviceCapabilities
{
	public bool IsHighEndDevice { get; private set; }

	public int MajorOS { get; private set; }

	public int MinorOS { get; private set; }

	public string DeviceModel { get; private set; }

	public void initialise()
	{
		DeviceModel = "Dummy";
	}
}
